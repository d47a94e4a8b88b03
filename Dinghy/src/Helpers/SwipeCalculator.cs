/*
 * Classifies a drag from the start point (X1, Y1) to the end point (X2, Y2) as one of four swipe
 * directions, taking the axis with the larger movement. From (100, 50) to (20, 60), 80 across
 * beats 10 down, and X1 > X2 gives LEFT.
 */
using System;
using Dinghy.Models.Enums;
using Xamarin.Forms;

namespace Dinghy.Helpers {
    public static class SwipeCalculator {
        public static SwipeAction Calculate(double X1, double Y1, double X2, double Y2) {
            var horizontalDiff = X1 - X2;
            var verticalDiff = Y1 - Y2;

            var absHorizontalDiff = Math.Abs(horizontalDiff);
            var absVerticalDiff = Math.Abs(verticalDiff);

            // Ties, including no movement at all, take the vertical branch, where equal Y values
            // give DOWN.
            if (absHorizontalDiff > absVerticalDiff) { //Horizontal move
                if (X1 > X2)
                    return SwipeAction.LEFT;
                else
                    return SwipeAction.RIGHT;
            } else {
                if (Y1 > Y2)
                    return SwipeAction.UP;
                else
                    return SwipeAction.DOWN;
            }
        }
    }
}
