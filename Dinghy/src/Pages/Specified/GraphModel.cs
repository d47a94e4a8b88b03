/*
 * Builds OxyPlot charts that compare a current and a previous consumption period, either per hour
 * of one day or per day of one month. CreateModel stores both periods' dates and dictionaries in
 * fields and hides a series whose dictionary is null. It then calls the subclass's GetData to fill
 * labels and points, FinalGraphSettings to size the axes and collect series, and RedrawPlot to
 * load them into the passed PlotModel. Each subclass supplies Request, which looks up one hour or
 * day and returns -1 when nothing matches; GetCurrentData uses it to fill gaps from neighbouring
 * slots.
 */
using Dinghy.Helpers;
using Dinghy.Models;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using System;
using System.Collections.Generic;
using System.Linq;
using StringHelper = Dinghy.Helpers.StringHelper;

namespace Dinghy.Pages.Specified
{
    /// <summary>
    /// Hourly view with 24 categories, hours 0 to 23, where the hour number is also the category
    /// index.
    /// </summary>
    public class DayModel : GraphModel
    {
        protected override void GetData()
        {
            currentSeries.Title = currentDate.ToString("d.M.yyyy");
            previousSeries.Title = previousDate.ToString("d.M.yyyy");

            int first = 0;
            int last = 23;

            for (int i = first; i <= last; i++)
            {
                // Labels go on hours 4, 8, 12, 16 and 20; every other slot gets an empty string so
                // the label count stays equal to the category count of 24.
                if (i % 4 == 0 && i != first)
                {
                    categoryAxis.Labels.Add(i.ToString("00") + ":00");
                }
                else
                {
                    categoryAxis.Labels.Add("");
                }

                // Previous
                double previous = GetCurrentData(i, last, previousConsumption);

                // A -1 result means no value and no fill, so the line simply has no point for that
                // hour.
                if (ContainsData(previous))
                {
                    previousSeries.Points.Add(new DataPoint(i, previous));
                }

                // Current
                double current = GetCurrentData(i, last, currentConsumption);

                if (ContainsData(current))
                {
                    currentSeries.Items.Add(new ColumnItem { CategoryIndex = i, Value = current });
                }
            }
        }

        protected override double Request(int dateKey, Dictionary<DateTime, double> consumption)
        {
            double val = -1;

            try
            {
                // First throws when no key has this hour, and Where throws when the dictionary is
                // null; the empty catch turns both into the -1 sentinel. Hours outside 0 to 23,
                // which GetCurrentData asks for at the edges, find nothing. If several keys share
                // an hour, the first one enumerated wins.
                val = consumption.Where(x => x.Key.Hour == dateKey).Select(cost => cost.Value).First();
            }
            catch { }

            return val;
        }
    }

    public abstract class GraphModel
    {
        /// <summary>
        /// Stay null until FinalGraphSettings runs; RedrawPlot enumerates them and would throw
        /// before that.
        /// </summary>
        public List<Series> series = null;
        public List<Axis> axes = null;
        public int points = 0;

        protected ColumnSeries currentSeries;
        protected LineSeries previousSeries;

        protected DateTime currentDate;
        protected DateTime previousDate;

        protected Dictionary<DateTime, double> currentConsumption;
        protected Dictionary<DateTime, double> previousConsumption;

        protected CategoryAxis categoryAxis;
        protected LinearAxis valueAxis;
        protected PlotModel plotModel;

        protected abstract void GetData();
        protected abstract double Request(int dateKey, Dictionary<DateTime, double> consumption);

        public PlotModel CreateModel(Consumption CurrentValues, Consumption PreviousValues, PlotModel model)
        {
            plotModel = model;

            previousSeries = OxyPlotHelpers.CreateLineSeries();
            currentSeries = OxyPlotHelpers.CreateColumnSeries();
            categoryAxis = OxyPlotHelpers.CreateCategoryAxis();
            valueAxis = OxyPlotHelpers.CreateLinearAxis();

            currentDate = CurrentValues.DateTime;
            previousDate = PreviousValues.DateTime;

            currentConsumption = CurrentValues.Cost.Consumption;
            previousConsumption = PreviousValues.Cost.Consumption;

            // Not show previous if previous not exist
            if (previousConsumption == null)
            {
                previousSeries.IsVisible = false;
            }

            // Not show current if current not exist
            if (currentConsumption == null)
            {
                currentSeries.IsVisible = false;
            }

            // GetData must run first because FinalGraphSettings reads the label count and the
            // number of added points.
            GetData();
            FinalGraphSettings();
            return RedrawPlot();
        }

        protected PlotModel RedrawPlot()
        {
            // Clearing first keeps repeated calls on the same PlotModel from stacking old series
            // and axes.
            plotModel.Series.Clear();
            plotModel.Axes.Clear();
            foreach (Series serie in series)
            {
                plotModel.Series.Add(serie);
            }
            foreach (Axis axe in axes)
            {
                plotModel.Axes.Add(axe);
            }

            try
            {
                plotModel.InvalidatePlot(true);
            }
            catch (ObjectDisposedException)
            { // For some reason this occurs sometimes on android
            }
            return plotModel;
        }

        protected bool ContainsData(double val) => val > -1;

        /// <summary>
        /// The slot's own value wins if it is 0 or more. Otherwise it averages the nearest
        /// neighbours on both sides, allowing one side to be two slots away. For example, with
        /// before = 2, after missing and after2 = 4, the result is 3. With no usable pair it
        /// returns 0 if any later slot has data, so inner gaps show as zero, and -1 if not, so
        /// trailing empty slots stay blank.
        /// </summary>
        protected double GetCurrentData(int dateKey, int last, Dictionary<DateTime, double> consumption)
        {
            double val = Request(dateKey, consumption);

            if (val >= 0)
            {
                return val;
            }

            double before = Request(dateKey - 1, consumption);
            double before2 = Request(dateKey - 2, consumption);
            double after = Request(dateKey + 1, consumption);
            double after2 = Request(dateKey + 2, consumption);

            if (ContainsData(before) && ContainsData(after))
            {
                return (before + after) / 2;
            }
            else if (ContainsData(before) && ContainsData(after2))
            {
                return (before + after2) / 2;
            }
            else if (ContainsData(before2) && ContainsData(after))
            {
                return (before2 + after) / 2;
            }
            else if (IsMoreDataInGraph(dateKey, last, consumption))
            { // Other cases when there is another data afterwards and not found much the same can't be calculated
                return 0;
            }

            return -1;
        }

        /// <summary>
        /// Scans every slot after current up to last inclusive and stops at the first one that has
        /// data.
        /// </summary>
        protected bool IsMoreDataInGraph(int current, int last, Dictionary<DateTime, double> consumption)
        {
            for (int i = current + 1; i <= last; i++)
            {
                if (ContainsData(Request(i, consumption)))
                {
                    return true;
                }
            }
            return false;
        }

        protected void FinalGraphSettings()
        {
            // Category axis settings
            categoryAxis.Minimum = -0.5;
            // Categories sit at 0 to count-1, so the -0.5 minimum and count maximum leave margin
            // around the first and last column.
            categoryAxis.Maximum = categoryAxis.Labels.Count;
            categoryAxis.AbsoluteMinimum = -0.5;
            categoryAxis.AbsoluteMaximum = categoryAxis.Labels.Count;

            // Value axis settings
            double currentMax = 0;
            if (currentConsumption?.Values != null)
            {
                // DefaultIfEmpty makes an empty dictionary give 0 instead of throwing in Max.
                currentMax = currentConsumption.Values.DefaultIfEmpty().Max();
            }
            double previousMax = 0;
            if (previousConsumption?.Values != null)
            {
                previousMax = previousConsumption.Values.DefaultIfEmpty().Max();
            }
            valueAxis.Minimum = valueAxis.AbsoluteMinimum = 0;

            // Find maximum
            double maximum = Math.Max(currentMax, previousMax) * 1.3;
            // The axis top is 1.3 times the larger maximum, rounded up to a multiple of its
            // leading power of ten. For example, a maximum of 57 gives 74.1, which has 2 digits,
            // so larger is "10" and the result is ceil(7.41) * 10 = 80. A maximum below 1 gives 1
            // digit and a divisor of 1.
            int digits = ((int)maximum).ToString().Length;
            string larger = "1" + string.Concat(Enumerable.Repeat("0", digits - 1));

            int largerInt = 0;
            int.TryParse(larger, out largerInt);

            int adjustedInt = (int)Math.Ceiling(maximum / largerInt) * largerInt;

            valueAxis.Maximum = valueAxis.AbsoluteMaximum = adjustedInt;
            valueAxis.MajorStep = OxyPlotHelpers.CreateStepValue(adjustedInt);

            // Describe graph
            series = new List<Series> { currentSeries, previousSeries };
            axes = new List<Axis> { categoryAxis, valueAxis };
            // This is the larger of the two series' point counts, which can be below the category
            // count when slots stay empty.
            points = Math.Max(currentSeries.Items.Count, previousSeries.Points.Count);
        }
    }

    /// <summary>
    /// Daily view over a month; day i of the month maps to category i - 1.
    /// </summary>
    public class MonthModel : GraphModel
    {
        protected override void GetData()
        {
            string currentMonthName = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(currentDate.Month);
            string previousMonthName = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(previousDate.Month);
            currentSeries.Title = string.Format("{0} {1}", StringHelper.Capitalize(currentMonthName), currentDate.Year);
            previousSeries.Title = string.Format("{0} {1}", StringHelper.Capitalize(previousMonthName), previousDate.Year);

            int currentLastDay = DateTime.DaysInMonth(currentDate.Year, currentDate.Month);
            int previousLastDay = DateTime.DaysInMonth(previousDate.Year, previousDate.Month);

            // Using the longer month gives both series room, so a 31-day month and a 30-day month
            // share 31 categories.
            int last = Math.Max(currentLastDay, previousLastDay);

            for (int i = 1; i <= last; i++)
            {
                // Labels go on day 1, multiples of 5 and the last day, with 30 skipped when 31 is
                // last. A 31-day range gives 01, 05, 10, 15, 20, 25, 31, and a 28-day range ends
                // 25, 28.
                if (i == 1 || (i % 5 == 0 && !(i == 30 && last == 31)) || i == last)
                {
                    // new DateTime() is 1 January of year 1, so adding i - 1 days gives
                    // day-of-month i formatted as two digits for i up to 31.
                    categoryAxis.Labels.Add(new DateTime().AddDays(i - 1).ToString("dd"));
                }
                else
                {
                    categoryAxis.Labels.Add("");
                }

                // Previous
                double previous = GetCurrentData(i, last, previousConsumption);

                if (ContainsData(previous))
                {
                    previousSeries.Points.Add(new DataPoint(i - 1, previous));
                }

                // Current
                double current = GetCurrentData(i, last, currentConsumption);

                if (ContainsData(current))
                {
                    currentSeries.Items.Add(new ColumnItem { CategoryIndex = i - 1, Value = current });
                }
            }
        }

        protected override double Request(int dateKey, Dictionary<DateTime, double> consumption)
        {
            double val = -1;

            try
            {
                // This matches only the Day component and ignores month and year. Day 31 of a
                // 30-day month finds nothing, and because no later slot has data, GetCurrentData
                // leaves it at -1 and it stays blank.
                val = consumption.Where(x => x.Key.Day == dateKey).Select(cost => cost.Value).First();
            }
            catch { }

            return val;
        }
    }
}
