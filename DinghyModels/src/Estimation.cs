/*
 * Wraps a single estimated value, stored as a double, in one object.
 */
namespace Dinghy.Models
{
    public class Estimation
    {
        public double Estimate { get; set; }
    }
}
