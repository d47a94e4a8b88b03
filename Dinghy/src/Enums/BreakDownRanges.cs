/*
 * A two-member enum naming a month or a week range.
 */
namespace Dinghy.Enums
{
    public enum BreakDownRanges
    {
        Month,
        Week
    }
}
