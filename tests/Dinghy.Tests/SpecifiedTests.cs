/*
 * Checks the specified-history charts in two ways. End to end, the chart series and totals shown
 * for a year, month and day are compared with the server's answers to the same queries through the
 * Dock helpers. Directly, YearModel, MonthModel and DayModel build OxyPlot models from hand-made
 * Consumption periods, so gap filling, where a series ends and axis labels can be checked with
 * exact numbers. GraphErrorHelper is tested last, with DataStatus fields set by hand to choose its
 * outcome.
 */
using System.Globalization;
using System.Net;
using ConsolePhone;
using Dinghy.Common;
using Dinghy.Helpers;
using Dinghy.Models;
using Dinghy.Models.Enums;
using Dinghy.Pages.Specified;
using Dinghy.Resx;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using Xamarin.Forms;
using Xunit;

namespace Dinghy.Tests
{
    [Collection("app")]
    public class SpecifiedTests
    {
        private readonly ServerFixture _server;

        public SpecifiedTests(ServerFixture server) => _server = server;

        /// <summary>The chart's series (current, then previous) and the totals equal the server's for the periods.</summary>
        private void AssertPeriod(string screen, string range, DateTime current, DateTime previous, string currentTitle, string previousTitle)
        {
            // Every range uses the same query shape, with year, month and day all filled in.
            string Query(DateTime d) => $"/v1/consumption/{range}?unit=cost&year={d.Year}&month={d.Month}&day={d.Day}";
            Assert.Equal(Dock.Values(Dock.Get(_server, Query(current))), Dock.Series(screen, currentTitle));
            Assert.Equal(Dock.Values(Dock.Get(_server, Query(previous))), Dock.Series(screen, previousTitle));
            // Shown mirrors the screen's rounding: values above 10 become whole numbers (123.4
            // gives 123), smaller ones keep two decimals (7.456 gives 7.46); the energy sum is
            // divided by 1000 first because the screen shows kWh.
            double Shown(double v) => v > 10 ? Math.Round(v) : Math.Round(v, 2);
            Assert.Contains($"label: {Shown(Dock.Sum(_server, range, "cost", current))} kr\nlabel: {Shown(Dock.Sum(_server, range, "energy", current) / 1000)} kWh", screen);
        }

        [Fact]
        public void SpecifiedChartsYearsMonthsAndDaysAndTellsOfMissingData()
        {
            AppDriver.SignedIn();
            AppDriver.Tap(AppResources.History.ToUpper());
            var screen = AppDriver.Tap(AppResources.SeeSpecifiedHistory);
            var year = DateTimeHelper.CurrentYear.Year;
            AssertPeriod(screen, "year", new DateTime(year, 1, 1), new DateTime(year - 1, 1, 1), $"{year}", $"{year - 1}");

            AppDriver.Tap($"label: {year}");
            // Picking index 1 in the year dialog shows last year, compared against the year before
            // it.
            screen = AppDriver.Do($"pick {AppDriver.Number("dialog:")} 1");
            AssertPeriod(screen, "year", new DateTime(year - 1, 1, 1), new DateTime(year - 2, 1, 1), $"{year - 1}", $"{year - 2}");
            AppDriver.Tap($"label: {year - 1}");
            // With the list counting down from the current year, index year − 2014 lands on 2014
            // (index 11 in 2025); 2014 and 2013 have no data, so a message names both years and no
            // plot appears.
            screen = AppDriver.Do($"pick {AppDriver.Number("dialog:")} {year - 2014}");
            Assert.Contains($"label: {AppResources.NoAvailableDataFor} 2013 {AppResources.Or} 2014", screen);
            Assert.DoesNotContain("plot:", screen);

            var month = DateTimeHelper.CurrentMonth;
            string Title(DateTime d) => $"{Helpers.StringHelper.Capitalize(CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(d.Month))} {d.Year}";
            screen = AppDriver.Tap(AppResources.Month.ToUpper());
            AssertPeriod(screen, "month", month, month.AddMonths(-1), Title(month), Title(month.AddMonths(-1)));
            var other = new DateTime(month.Year - 1, month.Month, 1);
            // The month picker is indexed from January at 0, and the year list starts at 2013, so
            // other.Year − 2013 selects the year a year back.
            AppDriver.Do($"pick {AppDriver.Number("picker:")} {other.Month - 1}");
            screen = AppDriver.Do($"pick {AppDriver.Number("items: 0:2013")} {other.Year - 2013}");
            AssertPeriod(screen, "month", other, other.AddMonths(-1), Title(other), Title(other.AddMonths(-1)));

            var day = DateTimeHelper.CurrentDay.Date;
            screen = AppDriver.Tap(AppResources.Day.ToUpper());
            AssertPeriod(screen, "day", day, day.AddDays(-1), $"{day:d.M.yyyy}", $"{day.AddDays(-1):d.M.yyyy}");
            // The date label shows the date as dd/MM/yyyy, and tapping it opens the date dialog.
            AppDriver.Tap(DateTime.Today.ToString("dd/MM/yyyy"));
            screen = AppDriver.Do($"date {AppDriver.Number("dialog:")} {day.AddDays(-3):yyyy-MM-dd}");
            AssertPeriod(screen, "day", day.AddDays(-3), day.AddDays(-4), $"{day.AddDays(-3):d.M.yyyy}", $"{day.AddDays(-4):d.M.yyyy}");
            // A day without readings yet, after one with them: the alert, and the day before alone.
            AppDriver.Tap(day.AddDays(-3).ToString("dd/MM/yyyy"));
            var next = day.AddDays(1);
            screen = AppDriver.Do($"date {AppDriver.Number("dialog:")} {next:yyyy-MM-dd}");
            Assert.Contains($"ALERT {AppResources.LackOfData}: {AppResources.DataFor} {next:dd}. {next:MMMM} {next.Year} {AppResources.IsNotAvailable}", screen);
            // Under the alert, the chart still holds the series of the current day, matching the
            // server's readings for it.
            Assert.Equal(Dock.Values(Dock.Get(_server, $"/v1/consumption/day?unit=cost&year={day.Year}&month={day.Month}&day={day.Day}")), Dock.Series(screen, $"{day:d.M.yyyy}"));
            // The alert is accepted before checking that the phone recorded no crashes.
            AppDriver.Do("alert accept");
            Assert.Empty(Phone.Crashes);
            Phone.Quit();
        }

        /// <summary>
        /// Cost is set through reflection, which also reaches a setter that is not public.
        /// </summary>
        private static Consumption Period(ConsumptionRanges range, DateTime date, Dictionary<DateTime, double> cost)
        {
            var period = new Consumption(range, true) { DateTime = date };
            typeof(Consumption).GetProperty(nameof(Consumption.Cost)).SetValue(period, new BaseConsumption { Consumption = cost });
            return period;
        }

        /// <summary>
        /// The key function turns each index into a date; for example m =&gt; new DateTime(2024, m,
        /// 1) with (3, 30) gives 1 March 2024 → 30.
        /// </summary>
        private static Dictionary<DateTime, double> Readings(Func<int, DateTime> key, params (int At, double Value)[] readings) =>
            readings.ToDictionary(r => key(r.At), r => r.Value);

        [Fact]
        public void ChartsFillAGapFromItsNeighboursAndEndWhereTheReadingsEnd()
        {
            // Year: February lies between two readings, May to December have none; no previous year.
            var year = new YearModel().CreateModel(
                Period(ConsumptionRanges.Year, new DateTime(2024, 1, 1), Readings(m => new DateTime(2024, m, 1), (1, 10), (3, 30), (4, 40))),
                Period(ConsumptionRanges.Year, new DateTime(2023, 1, 1), null), new PlotModel());
            var columns = (ColumnSeries)year.Series[0];
            // Readings are January 10, March 30 and April 40. February becomes 20, the mean of its
            // neighbours, and the series stops at April (index 3) even though the axis keeps all
            // 12 labels.
            Assert.Equal(new[] { (0, 10.0), (1, 20), (2, 30), (3, 40) }, columns.Items.Select(i => (i.CategoryIndex, i.Value)));
            Assert.False(year.Series[1].IsVisible);
            Assert.Equal(12, ((CategoryAxis)year.Axes[0]).Labels.Count);
            // With a highest value of 40, the value axis is expected to reach 60 in steps of 15.
            Assert.Equal((60, 15), (year.Axes[1].Maximum, ((LinearAxis)year.Axes[1]).MajorStep));

            // Day: two hours missing take the nearest pair around them (hour before and two after, two before and one after).
            var hours = Enumerable.Range(0, 21).Where(h => h != 5 && h != 6).Select(h => (h, (double)h)).ToArray();
            var day = new DayModel().CreateModel(
                Period(ConsumptionRanges.Day, new DateTime(2024, 3, 5), Readings(h => new DateTime(2024, 3, 5, h, 0, 0), hours)),
                Period(ConsumptionRanges.Day, new DateTime(2024, 3, 4), Readings(h => new DateTime(2024, 3, 4, h, 0, 0), (0, 1))), new PlotModel());
            var bars = ((ColumnSeries)day.Series[0]).Items;
            Assert.Equal(21, bars.Count);
            // Hour 5 takes hours 4 and 7, giving (4 + 7) / 2 = 5.5; hour 6 takes the same pair.
            // There are 21 bars because the readings end at hour 20.
            Assert.Equal((5.5, 5.5), (bars[5].Value, bars[6].Value));
            Assert.Single(((LineSeries)day.Series[1]).Points);
            // Only every fourth hour label is compared, and the first of them is blank.
            Assert.Equal(new[] { "", "04:00", "08:00", "12:00", "16:00", "20:00" }, ((CategoryAxis)day.Axes[0]).Labels.Where((l, i) => i % 4 == 0));

            // A period that answers with no readings at all charts nothing.
            var empty = new MonthModel().CreateModel(Period(ConsumptionRanges.Month, new DateTime(2024, 3, 1), new Dictionary<DateTime, double>()),
                Period(ConsumptionRanges.Month, new DateTime(2024, 2, 1), null), new PlotModel());
            // An empty dictionary, which is not null, still yields a column series with no items.
            Assert.Empty(((ColumnSeries)empty.Series[0]).Items);
        }

        [Fact]
        public void MonthChartSpansTheLongerMonthAndLabelsItsEnds()
        {
            // The current February 2024 has 29 days and the previous January has 31. The axis
            // takes the longer month: 31 labels, of which only 01, 05, 10, 15, 20, 25 and 31 are
            // non-blank. The columns cover indexes 0–28 and the line covers 0–30.
            var month = new MonthModel().CreateModel(
                Period(ConsumptionRanges.Month, new DateTime(2024, 2, 1), Readings(d => new DateTime(2024, 2, d), Enumerable.Range(1, 29).Select(d => (d, 1.0)).ToArray())),
                Period(ConsumptionRanges.Month, new DateTime(2024, 1, 1), Readings(d => new DateTime(2024, 1, d), Enumerable.Range(1, 31).Select(d => (d, 2.0)).ToArray())),
                new PlotModel());
            var labels = ((CategoryAxis)month.Axes[0]).Labels;
            Assert.Equal(31, labels.Count);
            Assert.Equal(new[] { "01", "05", "10", "15", "20", "25", "31" }, labels.Where(l => l != ""));
            Assert.Equal(Enumerable.Range(0, 29), ((ColumnSeries)month.Series[0]).Items.Select(i => i.CategoryIndex));
            Assert.Equal(Enumerable.Range(0, 31), ((LineSeries)month.Series[1]).Points.Select(p => (int)p.X));
        }

        [Fact]
        public void GraphErrorHelperGivesAMessageAnAlertOrNothing()
        {
            // The alert's async void wait would hold the test open; the page shows nothing and never answers.
            SynchronizationContext.SetSynchronizationContext(null);
            var page = new ContentPage();
            Consumption At(DateTime date) => new Consumption(ConsumptionRanges.Day, true) { DateTime = date };
            var (current, previous) = (At(new DateTime(2024, 3, 5)), At(new DateTime(2024, 3, 4)));

            // With both days NotFound, the message names the previous day and then the current
            // one, and the result is not marked as partial.
            DataStatus.ConsumptionDataStatusCurrentDay = DataStatus.ConsumptionDataStatusPreviousDay = HttpStatusCode.NotFound;
            var both = GraphErrorHelper.HandleDayData(page, current, previous, true);
            Assert.Equal(($"{AppResources.NoAvailableDataFor} {previous.DateTime:dd}. {previous.DateTime:MMMM} 2024 {AppResources.Or} {current.DateTime:dd}. {current.DateTime:MMMM} 2024", false),
                (both.ErrorMessage, both.IsPartiallyError));
            // Both month periods fall in March, so the single month name in the message fits
            // either of them.
            DataStatus.ConsumptionDataStatusCurrentMonth = DataStatus.ConsumptionDataStatusPreviousMonth = HttpStatusCode.NotFound;
            Assert.Equal($"{AppResources.NoAvailableDataFor} {previous.DateTime:MMMM}",
                GraphErrorHelper.HandleMonthData(page, At(new DateTime(2024, 3, 1)), At(new DateTime(2023, 3, 1)), false).ErrorMessage);

            // With the previous year found and the current year missing, the flag true gives no
            // message but a partial result, while false gives neither.
            DataStatus.ConsumptionDataStatusPreviousYear = HttpStatusCode.OK;
            DataStatus.ConsumptionDataStatusCurrentYear = HttpStatusCode.NotFound;
            var partial = GraphErrorHelper.HandleYearData(page, current, previous, true);
            Assert.Equal((null, true), (partial.ErrorMessage, partial.IsPartiallyError));
            var none = GraphErrorHelper.HandleYearData(page, current, previous, false);
            Assert.Equal((null, false), (none.ErrorMessage, none.IsPartiallyError));
        }
    }
}
