using Dinghy.Helpers;
using Dinghy.Interfaces;
using OxyPlot;

namespace Dinghy.Common.Swipeable
{
    /// <summary>
    /// A PlotModel that turns a touch from start to end on the plot into a swipe for its receiver.
    /// </summary>
    public class SwipeablePlotModel : PlotModel
    {
        private ScreenPoint _touchStart;

        public ISwipeEventReceiver SwipeEventReceiver { get; set; }

#pragma warning disable CS0618 // the touch events are the plot view's way to report touches
        public SwipeablePlotModel()
        {
            TouchStarted += (sender, e) => _touchStart = e.Position;
            TouchCompleted += (sender, e) => SwipeEventReceiver?.HandleSwipeEvent(
                SwipeCalculator.Calculate(_touchStart.X, _touchStart.Y, e.Position.X, e.Position.Y));
        }
#pragma warning restore CS0618
    }
}
