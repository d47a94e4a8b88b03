/*
 * Holds a timestamp-keyed consumption series with range bounds, an integer interval and a flag
 * marking partial data.
 */
using System;
using System.Collections.Generic;

namespace Dinghy.Models
{
    public class BaseConsumption
    {
        public double RangeMinimum { get; set; }
        public double RangeMaximum { get; set; }
        public bool Partial { get; set; }
        public int Interval { get; set; }
        public Dictionary<DateTime, double> Consumption { get; set; }
    }
}
