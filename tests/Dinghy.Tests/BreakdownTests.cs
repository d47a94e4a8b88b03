/*
 * Checks the breakdown page against the server's own answers for household 68063. One test starts
 * from the overview and covers the month list, the week tab, last year's month picked from the
 * year picker, one category's detail and the link to the estimation text. The other test feeds
 * PercentRounder fixed shares. AssertList is the shared check: it fetches the server's categories,
 * sorts them the way the list should show them, and lets Dock.AssertRows match them row by row.
 */
using ConsolePhone;
using Dinghy.Common;
using Dinghy.Helpers;
using Dinghy.Models;
using Dinghy.Pages.Breakdown;
using Dinghy.Resx;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Dinghy.Tests
{
    [Collection("app")]
    public class BreakdownTests
    {
        private readonly ServerFixture _server;

        public BreakdownTests(ServerFixture server) => _server = server;

        /// <summary>The list shows the server's categories by share, "other" last, with percents summing to 100.</summary>
        private (JToken, int) AssertList(string screen, string query)
        {
            // OrderBy on the bool puts false before true, so "other" sorts last, and the remaining
            // categories go by descending share.
            var categories = ((JArray)Dock.Get(_server, query)["Values"])
                .OrderBy(c => (string)c["Category"] == "other").ThenByDescending(c => (double)c["PercentOfTotalUsage"]).ToList();
            // Each row's percent only has to lie within one point of the server's share, but the
            // whole percents must still add up to exactly 100.
            var percents = Dock.AssertRows(screen, categories);
            Assert.Equal(100, percents.Sum());
            // Returns the first row's category and its shown percent, which the detail check below
            // uses.
            return (categories[0], percents[0]);
        }

        [Fact]
        public void BreakdownListsMonthWeekAndOtherMonthsAndOpensDetails()
        {
            AppDriver.SignedIn();
            var screen = AppDriver.Tap(AppResources.SeeCompleteOverview);
            var month = DateTimeHelper.CurrentMonth;
            AssertList(screen, $"/v1/breakdown/month?unit=cost&year={month.Year}&month={month.Month}");

            var day = DateTimeHelper.CurrentDay;
            screen = AppDriver.Tap(AppResources.ThisWeek.ToUpper());
            // The week view shows no year picker.
            Assert.DoesNotContain("picker:", screen);
            AssertList(screen, $"/v2/breakdown/week?unit=cost&year={day.Year}&month={day.Month}&day={day.Day}");

            AppDriver.Tap(AppResources.ThisMonth.ToUpper());
            // Index 0 of the year picker is 2017. The test expects index Year − 2018 to select
            // last year, for example index 6 in 2024 gives 2023.
            var years = AppDriver.Number("items: 0:2017");
            screen = AppDriver.Do($"pick {years} {month.Year - 2018}");
            var (first, percent) = AssertList(screen, $"/v1/breakdown/month?unit=cost&year={month.Year - 1}&month={month.Month}");
            screen = AppDriver.Tap("BreakdownElement");
            // The detail shows the name, the percent rounded in the list rather than the raw
            // share, the usage rounded to whole kr, and then the description.
            Assert.Contains($"label: {EnergyCategoryHelper.getBreakdownName((string)first["Category"])}\n  label: {percent}% | " +
                $"{Math.Round((double)first["Usage"])} {AppResources.Kr}\n  label: {EnergyCategoryHelper.getBreakdownDescription((string)first["Category"])}", screen);
            AppDriver.Do("back");
            AppDriver.Tap(AppResources.ReadMoreOnHowWeEstimateThis);
            // The link pushes the estimation text onto the first tab's navigation stack.
            Assert.IsType<AboutEstimation>(Dock.Top());
            Phone.Quit();
        }

        [Fact]
        public void PercentRounderMakesWholePercentsSummingTo100InTheGivenOrder()
        {
            // These shares sum to 100.00. Plain rounding would already give 5 + 70 + 11 + 8 + 6 =
            // 100, so the expected output checks both the values and that the descending input
            // order is kept.
            var shares = new[] { ("lighting", 4.89), ("heating", 69.77), ("water_heating", 11.47), ("appliances", 8.26), ("other", 5.61) };
            var categories = shares.Select(s => new EnergyCategory { Category = s.Item1, PercentOfTotalUsage = s.Item2 })
                .OrderByDescending(c => c.PercentOfTotalUsage);
            var rounded = PercentRounder.Compute(categories);
            Assert.Equal(new[] { "heating", "water_heating", "appliances", "other", "lighting" }, rounded.Select(c => c.Category));
            Assert.Equal(new double[] { 70, 11, 8, 6, 5 }, rounded.Select(c => c.PercentOfTotalUsage));
        }
    }
}
