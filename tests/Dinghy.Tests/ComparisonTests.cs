/*
 * Checks the comparison tab for household 68063 against the server's /v1/comparison answer: the
 * month heading, the smiley band with its text, the explanation toggle and the modal that the card
 * opens. The expected band and text are worked out here from the server's percentile range and
 * averages.
 */
using System.Text.RegularExpressions;
using ConsolePhone;
using Dinghy.Resx;
using Xunit;

namespace Dinghy.Tests
{
    [Collection("app")]
    public class ComparisonTests
    {
        private readonly ServerFixture _server;

        public ComparisonTests(ServerFixture server) => _server = server;

        /// <summary>
        /// Gives the element number of the index-th tappable Grid, counted in screen order.
        /// </summary>
        private static string Grid(string screen, int index) => Regex.Matches(screen, @"\[(\d+)\] Grid \(tap\)")[index].Groups[1].Value;

        [Fact]
        public void ComparisonShowsTheBandWithWeekFiguresAndExplains()
        {
            AppDriver.SignedIn();
            var screen = AppDriver.Do("tap 2"); // the comparison tab
            var comparison = Dock.Get(_server, "/v1/comparison?");
            // The percentile strings are parsed after dropping their first two characters.
            var from = int.Parse(((string)comparison["PercentileFrom"]).Substring(2));
            var to = int.Parse(((string)comparison["PercentileTo"]).Substring(2));
            // Seven times the given average, divided by 1000 and rounded. For example, 12 000
            // gives 84.
            double Week(string average) => Math.Round((double)comparison[average] * 7 / 1000);
            var (week, others) = (Week("AverageConsumption"), Week("AverageConsumptionAllOthers"));
            // Integer division sorts the lower bound into bands: from = 45 gives 2 (average text,
            // smiley 3), and from = 85 gives 4 (smiley 5). The upper bands quote 100 − from, the
            // lower bands quote to.
            var (text, band) = (from / 20) switch
            {
                >= 4 => (string.Format(AppResources.ConsumptionAngryText, 100 - from, week, others), 5),
                3 => (string.Format(AppResources.ConsumptionLittleAngryText, 100 - from, week, others), 4),
                2 => (string.Format(AppResources.ConsumptionAverageText, week, others), 3),
                1 => (string.Format(AppResources.ConsumptionHappyText, to, week, others), 2),
                _ => (string.Format(AppResources.ConsumptionVeryHappyText, to, week, others), 1),
            };
            Assert.Contains($"label: {App.LocaleConverter.DateTimeFormat.GetMonthName(DateTime.UtcNow.Month).ToUpper()}\n", screen);
            Assert.Contains($"  image: icn_smiley_{band}.png\n  label: {text}\n", screen);

            // The card opens the information; the row of smileys in it toggles the explanation.
            var (card, why) = (Grid(screen, 0), Grid(screen, 1));
            // The second grid toggles the explanation: the first tap shows the raw average in Watt
            // hours, and the second tap hides it again.
            Assert.Contains($"label: {Math.Round((double)comparison["AverageConsumption"])} Watt hours", AppDriver.Do($"tap {why}"));
            Assert.DoesNotContain("Watt hours", AppDriver.Do($"tap {why}"));
            screen = AppDriver.Do($"tap {card}");
            Assert.Contains($"popup: Modal", screen);
            Assert.Contains($"label: {AppResources.Comparison}\n  label: {AppResources.ComparisonModalDescription}", screen);
            Phone.Quit();
        }
    }
}
