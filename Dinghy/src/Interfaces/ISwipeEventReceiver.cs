/*
 * A contract for objects that react to a swipe's direction.
 */
using Dinghy.Models.Enums;

namespace Dinghy.Interfaces
{
    public interface ISwipeEventReceiver
    {
        void HandleSwipeEvent(SwipeAction swipeAction);
    }
}
