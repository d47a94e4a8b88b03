/*
 * A three-member enum naming a year, a month or a day period.
 */
namespace Dinghy.Models.Enums
{
    public enum ConsumptionRanges
    {
        Year,
        Month,
        Day
    }
}
