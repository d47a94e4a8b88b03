/*
 * The four directions a swipe can be reported in.
 */
namespace Dinghy.Models.Enums
{
    public enum SwipeAction
    {
        LEFT,
        RIGHT,
        UP,
        DOWN
    }
}
