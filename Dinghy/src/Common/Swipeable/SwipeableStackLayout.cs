/*
 * Turns the platform's left and right swipe gestures on this layout into two plain events. Each
 * direction has its own recognizer, which re-raises with this layout as sender. Up and down swipes
 * are not recognized.
 */
using System;
using Xamarin.Forms;

namespace Dinghy.Common.Swipeable
{
    /// <summary>
    /// A StackLayout that raises SwipedLeft and SwipedRight from the platform's swipe gestures.
    /// </summary>
    public class SwipeableStackLayout : StackLayout
    {
        public event EventHandler SwipedLeft;
        public event EventHandler SwipedRight;

        public SwipeableStackLayout()
        {
            var left = new SwipeGestureRecognizer { Direction = SwipeDirection.Left };
            left.Swiped += (sender, e) => SwipedLeft?.Invoke(this, e);
            var right = new SwipeGestureRecognizer { Direction = SwipeDirection.Right };
            right.Swiped += (sender, e) => SwipedRight?.Invoke(this, e);
            GestureRecognizers.Add(left);
            GestureRecognizers.Add(right);
        }
    }
}
