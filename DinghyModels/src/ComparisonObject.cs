/*
 * Carries averages comparing one consumption against all others and against others within its peer
 * group, with the percentile bounds kept as strings.
 */
namespace Dinghy.Models
{
    public class ComparisonObject
    {
        public string ComparedToPeerGroup { get; set; }
        public double AverageConsumption { get; set; }
        public double AverageConsumptionAllOthers { get; set; }
        public double AverageConsumptionOthersWithinPeerGroup { get; set; }
        public string PercentileFrom { get; set; }
        public string PercentileTo { get; set; }
    }
}
