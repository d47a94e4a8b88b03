/*
 * Rounds category percentages to whole numbers while keeping their total equal to the rounded sum
 * of the originals, using a largest-remainder rule. Each PercentRounder splits one value into its
 * integer part and its remainder, which Compute uses only as sort key and floor sum.
 */
using Dinghy.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dinghy.Helpers {
    public class PercentRounder {
        public int Index;
        public int Percent;
        public decimal Remainder;

        public PercentRounder(double number) {
            Percent = (int)Math.Floor(number);
            // The fractional part in hundredths, truncated: 50.5 gives 50 and 24.25 gives 25.
            Remainder = (int)(number % 1d * 100);
        }

        /**
         * Rounds a PercentList.
         * 
         * @return The list rounded to sum 100, in the given order
         */
        public static List<EnergyCategory> Compute(IOrderedEnumerable<EnergyCategory> categories) {
            var ordered = categories.ToList();
            int initial = (int)Math.Round(categories.Select(x => x.PercentOfTotalUsage).ToArray().Sum());
            // Holds the same objects as ordered, sorted by largest remainder first, so the changes
            // below also show in the returned list, which keeps its original order.
            var percents = ordered.OrderByDescending(p => new PercentRounder(p.PercentOfTotalUsage).Remainder).ToList();
            // The units to hand back. For 50.5, 25.25 and 24.25, the sum is 100 but the floors
            // give 99, so 1 unit goes to 50.5, the largest remainder, giving 51, 25 and 24.
            int totalRemoved = initial - percents.Sum(p => new PercentRounder(p.PercentOfTotalUsage).Percent);
            
            foreach(var p in percents) {
                p.PercentOfTotalUsage = (int)Math.Floor(p.PercentOfTotalUsage);

                if (totalRemoved == 0)
                    continue;

                p.PercentOfTotalUsage++;
                totalRemoved--;
            }

            return ordered;
        }
    }
}
