/*
 * One usage category with its absolute usage and its share of total usage.
 */
namespace Dinghy.Models
{
    public class EnergyCategory
    {
        public string Category { get; set; }
        public double PercentOfTotalUsage { get; set; }
        public double Usage { get; set; }
    }
}
