namespace Dinghy.Enums
{
    public enum BreakDownRanges
    {
        Week,
        Month
    }
}
