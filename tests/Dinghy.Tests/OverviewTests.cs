/*
 * Checks the overview, the profile's "last updated" line, DataLoader's throttling and the history
 * window, comparing figures with the server through Dock. Dock fetches the server's answers for
 * household 68063 and parses screen text such as plot series and breakdown rows. The tests share
 * static state: DataLoader.LastRun (set through reflection), DateTimeHelper.CurrentDay, the cache
 * and Settings.DockApiBase. Each test sets what it relies on before starting the app or the
 * loader.
 */
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using ConsolePhone;
using Dinghy.Common;
using Dinghy.Helpers;
using Dinghy.Models;
using Dinghy.Pages.Breakdown;
using Dinghy.Pages.Overview;
using Dinghy.Pages.Specified;
using Dinghy.Resx;
using Dinghy.Utils.Caching;
using Microsoft.Identity.Client;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

namespace Dinghy.Tests
{
    /// <summary>The server's own answers for household 68063, to check the app's figures against.</summary>
    internal static class Dock
    {
        private static readonly HttpClient Client = new HttpClient();

        /// <summary>
        /// The path must already contain a '?', because householdId is appended with '&amp;'. For
        /// example, "/v1/comparison?" becomes "/v1/comparison?&amp;householdId=68063".
        /// </summary>
        public static JObject Get(ServerFixture server, string path) =>
            JObject.Parse(Client.GetStringAsync($"{server.Api}{path}&householdId=68063").Result);

        /// <summary>
        /// The values of the Consumption object's properties, in the order the JSON lists them.
        /// </summary>
        public static double[] Values(JObject consumption) =>
            ((JObject)consumption["Consumption"]).Properties().Select(p => (double)p.Value).ToArray();

        /// <summary>
        /// Sums one range of consumption for the given date in the given unit, for example a month
        /// of cost.
        /// </summary>
        public static double Sum(ServerFixture server, string range, string unit, DateTime date) =>
            Values(Get(server, $"/v1/consumption/{range}?unit={unit}&year={date.Year}&month={date.Month}&day={date.Day}")).Sum();

        /// <summary>The values a plot series prints, by its title.</summary>
        public static double[] Series(string screen, string title = null) =>
            Regex.Match(screen, $@"series{(title == null ? "" : " " + Regex.Escape(title))}: (.*)").Groups[1].Value.Split(" | ")
                .Select(point => double.Parse(point.Substring(point.LastIndexOf(' ') + 1), CultureInfo.InvariantCulture)).ToArray();

        /// <summary>The breakdown rows on the screen show these categories' names, percents (rounded either way) and kr,
        /// in this order; gives each row's percent.</summary>
        public static List<int> AssertRows(string screen, IEnumerable<JToken> categories)
        {
            // Each match is one BreakdownElement block: an image line, the name, the percent with
            // its % sign, and the kr value. The .* parts never cross a newline, so each field must
            // sit on its own line.
            var rows = Regex.Matches(screen, @"BreakdownElement \(tap\):\n.*image: .*\n.*label: (.+)\n.*label: (\d+)%\n.*label: (\d+)\n")
                .Select(m => (Name: m.Groups[1].Value, Percent: int.Parse(m.Groups[2].Value), Kr: int.Parse(m.Groups[3].Value))).ToList();
            // Names and kr must match the categories exactly and in order. Kr is rounded away from
            // zero, so 12.5 gives 13.
            Assert.Equal(categories.Select(c => (EnergyCategoryHelper.getBreakdownName((string)c["Category"]),
                (int)Math.Round((double)c["Usage"], MidpointRounding.AwayFromZero))), rows.Select(r => (r.Name, r.Kr)));
            // Zip pairs rows with categories by position, and each shown percent may differ from
            // the raw share by at most one point.
            Assert.All(categories.Zip(rows), pair => Assert.InRange(pair.Second.Percent - (double)pair.First["PercentOfTotalUsage"], -1, 1));
            return rows.Select(r => r.Percent).ToList();
        }

        /// <summary>The page shown in the first tab.</summary>
        public static Page Top() => ((NavigationPage)((TabbedPage)Application.Current.MainPage).Children[0]).CurrentPage;
    }

    [Collection("app")]
    public class OverviewTests
    {
        private readonly ServerFixture _server;

        public OverviewTests(ServerFixture server) => _server = server;

        /// <summary>
        /// DataLoader.LastRun is static, so setting it through reflection passes null as the
        /// target.
        /// </summary>
        private static readonly PropertyInfo LastRun = typeof(DataLoader).GetProperty(nameof(DataLoader.LastRun));

        [Fact]
        public void SigningInLoadsTheLatestDayAndTheProfileShowsWhen()
        {
            // A default LastRun lets the sign-in load run. The old CurrentDay proves that the load
            // moves it to yesterday.
            LastRun.SetValue(null, default(DateTime));
            DateTimeHelper.CurrentDay = new DateTime(2020, 1, 1);
            var start = DateTime.UtcNow;
            AppDriver.SignedIn();
            Assert.Equal(DateTime.UtcNow.Date.AddDays(-1), DateTimeHelper.CurrentDay.Date);
            Assert.InRange(DataLoader.LastRun, start, DateTime.UtcNow);
            // Finding the day before the latest in the cache shows that the loader itself made the
            // request.
            var day = DateTimeHelper.PreviousDay; // only the loader asks for the day before the latest
            // The cache key is the full request URL, with householdId placed first in the query.
            Assert.NotNull(CacheManager.Get<Response<BaseConsumption>>(
                $"{_server.Api}/v1/consumption/day?householdId=68063&unit=energy&year={day.Year}&month={day.Month}&day={day.Day}"));
            var screen = AppDriver.Do("tap 4"); // the profile tab
            Assert.Contains($"{AppResources.DataWasLastUpdated} {DataLoader.LastRun.ToLocalTime():yyyy-MM-dd HH:mm}", screen);
            Phone.Quit();
        }

        [Fact]
        public void OverviewShowsTheServersFiguresAndLeadsOn()
        {
            var screen = AppDriver.SignedIn();
            var month = DateTimeHelper.CurrentMonth;
            Assert.Contains($"label: {Math.Round(Dock.Sum(_server, "month", "cost", month))} kr", screen);
            Assert.Contains($"label: {Math.Round(Dock.Sum(_server, "month", "energy", month) / 1000)} kWh", screen);
            var estimate = (double)Dock.Get(_server, $"/v2/monthlyestimation?year={month.Year}&month={month.Month}")["Estimate"];
            Assert.Matches($@"label: {AppResources.EstimatedThisMonth}\s+label: {Math.Round(estimate)}\s", screen);
            // The band is min(5, from/20 + 1): a lower bound of 45 gives smiley 3, 95 gives 5, and
            // 100 also gives 5.
            var band = int.Parse(((string)Dock.Get(_server, "/v1/comparison?")["PercentileFrom"]).Substring(2));
            var smiley = $"icn_smiley_{Math.Min(5, band / 20 + 1)}.png";
            Assert.Contains($"image: {smiley}\nlabel: {ComparisonHelper.GetPraiseText(smiley)}", screen);

            // The three largest categories but "other", largest first, with percent and kr.
            Dock.AssertRows(screen, ((JArray)Dock.Get(_server, $"/v1/breakdown/month?unit=cost&year={month.Year}&month={month.Month}")["Values"])
                .Where(c => (string)c["Category"] != "other").OrderByDescending(c => (double)c["PercentOfTotalUsage"]).Take(3));

            Assert.Contains(AppResources.UsageUntilNowModalDescription, AppDriver.Tap(AppResources.EstimatedConsumptionSoFarIn.ToUpper()));
            AppDriver.Do("back");
            Assert.Contains(AppResources.EstimationModal, AppDriver.Tap(AppResources.EstimatedThisMonth));
            AppDriver.Do("back");
            // "Read more" switches to the comparison tab. "tap 1" then returns to the overview
            // tab.
            Assert.Contains("Sammenligning (current)", AppDriver.Tap(AppResources.ReadMore));
            AppDriver.Do("tap 1");
            AppDriver.Tap(AppResources.SeeCompleteOverview);
            Assert.IsType<BreakdownPage>(Dock.Top());
            AppDriver.Do("back");

            screen = AppDriver.Tap(AppResources.History.ToUpper());
            var year = Dock.Values(Dock.Get(_server, $"/v1/consumption/year?unit=cost&year={DateTimeHelper.CurrentYear.Year}"));
            // Compares the series with the year's last five values. With fewer than five values,
            // the series' extra leading points are skipped: with three months, series points 2 to
            // 4 are compared with all three.
            Assert.Equal(year.Skip(Math.Max(0, year.Length - 5)), Dock.Series(screen).Skip(Math.Max(0, 5 - year.Length)));
            Assert.DoesNotContain("BreakdownElement", screen);
            // Swiping right shows the breakdown in place of the plot, and swiping left brings the
            // plot back.
            Assert.Contains("BreakdownElement", AppDriver.Do("swipe right " + AppDriver.Number("SwipeableStackLayout")));
            Assert.Contains("plot:", AppDriver.Do("swipe left " + AppDriver.Number("SwipeableStackLayout")));
            AppDriver.Tap(AppResources.SeeSpecifiedHistory);
            Assert.IsType<SpecifiedPage>(Dock.Top());
            Phone.Quit();
        }

        [Fact]
        public async Task UpdatesAreThrottledUnlessAskedForAndFindTheLatestDay()
        {
            // Signs in and builds the loader without the UI, so only DataLoader's own rules are
            // tested.
            App.PCA = new PublicClientApplication(App.ClientID, App.Authority);
            await new MarketUserProvider().Login("ja", "ja", "Test");
            var loader = new DataLoader();
            await loader.Update(true);
            var old = new DateTime(2020, 1, 1);
            DateTimeHelper.CurrentDay = old;
            // Right after a run, an update that is not asked for is throttled: it returns false
            // and leaves the old CurrentDay as it is.
            Assert.False(await loader.Update());
            Assert.Equal(old, DateTimeHelper.CurrentDay);

            // Six minutes after the last run, an unforced update runs again and finds yesterday as
            // the latest day.
            LastRun.SetValue(null, DateTime.UtcNow.AddMinutes(-6));
            Assert.True(await loader.Update());
            Assert.Equal(DateTime.UtcNow.Date.AddDays(-1), DateTimeHelper.CurrentDay.Date);
            Assert.InRange(DataLoader.LastRun, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
            // Asked for, it runs within five minutes too, and fetches nothing when the latest day is the same.
            LastRun.SetValue(null, DateTime.UtcNow.AddMinutes(-1));
            Assert.False(await loader.Update(true));
            Assert.InRange(DataLoader.LastRun, DateTime.UtcNow.AddSeconds(-30), DateTime.UtcNow);
            // An update that fails for want of a connection does not stop the next one.
            var dock = Settings.DockApiBase;
            // The loader made while offline keeps failing after the base is restored, so it keeps
            // the base it was built with.
            Settings.DockApiBase = ServerFixture.Offline;
            var failing = new DataLoader();
            Settings.DockApiBase = dock;
            await Assert.ThrowsAsync<HttpRequestException>(() => failing.Update(true));
            Assert.False(await loader.Update(true));
        }

        [Fact]
        public void HistoryShowsTheLastFiveMonthsReachingIntoLastYear()
        {
            AppDriver.SignedIn();
            var now = DateTime.UtcNow;
            // A year of consumption from January to the given month, with each month valued at its
            // own number.
            BaseConsumption Year(int year, int months) => new BaseConsumption
            {
                Consumption = Enumerable.Range(1, months).ToDictionary(m => new DateTime(year, m, 1), m => (double)m)
            };
            var history = Dock.Top().FindByName<MyHistory>("MyHistory");
            history.CurrentYearCost = Year(now.Year, now.Month);
            history.PreviousYearCost = Year(now.Year - 1, 12);
            // Calls the private GetHistoryData(int) with 5 and keeps only the months it picks.
            var pick = typeof(MyHistory).GetMethod("GetHistoryData", BindingFlags.NonPublic | BindingFlags.Instance, new[] { typeof(int) });
            var months = ((IEnumerable<KeyValuePair<DateTime, double>>)pick.Invoke(history, new object[] { 5 })).Select(m => m.Key);
            // Four months before the start of this month. In February, this expects October,
            // November, December, January and February.
            var first = new DateTime(now.Year, now.Month, 1).AddMonths(-4);
            Assert.Equal(Enumerable.Range(0, 5).Select(first.AddMonths), months);

            history.PreviousYearCost = new BaseConsumption();
            months = ((IEnumerable<KeyValuePair<DateTime, double>>)pick.Invoke(history, new object[] { 5 })).Select(m => m.Key);
            // With no data for last year, only this year's months remain. In February, that is
            // January and February.
            Assert.Equal(Enumerable.Range(0, 5).Select(first.AddMonths).Where(m => m.Year == now.Year), months);
            Phone.Quit();
        }
    }
}
