/*
 * Builds a twelve-month comparison chart for the current and previous year by filling series and
 * axis data in a single pass over months 1 to 12. For each month it adds a culture-specific label,
 * fetches the previous and current year's values, and adds each one only when ContainsData accepts
 * it. The previous year becomes plotted points and the current year becomes columns, both at the
 * same category index.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using OxyPlot.Series;
using OxyPlot;
using OxyPlot.Axes;

namespace Dinghy.Pages.Specified
{
    // graph data model for entire year
    public class YearModel : GraphModel
    {
        protected override void GetData()
        {
            currentSeries.Title = currentDate.Year.ToString();
            previousSeries.Title = previousDate.Year.ToString();

            int monthInYear = 12;

            for (int month = 1; month <= monthInYear; month++)
            {
                // Labels are appended in month order, so label index month - 1 lines up with the
                // data indexes used below.
                categoryAxis.Labels.Add(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(month).ToUpper());

                double previousData = GetCurrentData(month, monthInYear, previousConsumption);

                if (ContainsData(previousData))
                {
                    // For example, month 1 maps to x = 0, which places January's point over the
                    // first category label.
                    previousSeries.Points.Add(new DataPoint(month - 1, previousData));
                }

                double currentData = GetCurrentData(month, monthInYear, currentConsumption);

                if (ContainsData(currentData))
                {
                    // A month rejected by ContainsData gets no column, so it shows as a gap
                    // without shifting later months.
                    currentSeries.Items.Add(new ColumnItem
                    {
                        CategoryIndex = month - 1,
                        Value = currentData
                    });
                }
            }
        }

        protected override double Request(int dateKey, Dictionary<DateTime, double> consumption)
        {
            double current = -1.0;

            try
            {
                // Matches on month only, so entries from any year count. First() throws when no
                // entry has this month, and -1.0 remains as the "no data" marker.
                current = consumption
                .Where(x => x.Key.Month == dateKey)
                .Select(cost => cost.Value)
                .First();
            }
            catch { }

            return current;
        }
    }
}
