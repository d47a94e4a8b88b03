/*
 * Checks the news tab, an article, the full message list, and how news, messages and the monthly
 * estimate behave with no connection. The card layout is read from the live Xamarin.Forms tree:
 * NewsElement cards are collected in logical-tree order, and their positions come from the Grid
 * cells of their parents. The offline test points Settings.DockApiBase at an unreachable base only
 * while it builds the pages and opens the messages, and then restores it.
 */
using ConsolePhone;
using Dinghy.Helpers;
using Dinghy.Resx;
using Dinghy.Pages.News;
using Xamarin.Forms;
using Xunit;

namespace Dinghy.Tests
{
    [Collection("app")]
    public class NewsTests
    {
        public NewsTests(ServerFixture server)
        {
        }

        [Fact]
        public void NewsTabShowsNewsTwoToARowOpensAnArticleAndAllMessages()
        {
            AppDriver.SignedIn();
            var screen = AppDriver.Do("tap 3"); // the tabs are numbered first: [3] is "Nyheter"
            string[] headers = { "New in Dinghy: compare with your neighbours", "Charge the car at night", "Is a heat pump right for you?", "Five ways to save on heating" };
            Assert.True(headers.All(screen.Contains));
            // Descendants walks the tree depth-first, so the cards come back in the order they
            // were added to the page.
            var cards = Descendants<NewsElement>(Application.Current.MainPage).ToList();
            Assert.Equal(headers, cards.Select(c => c.Header));
            // Two cards to a row, filled row by row: (row, column) of the parent view.
            Assert.Equal(new[] { (0, 0), (0, 1), (1, 0), (1, 1) },
                cards.Select(c => (Grid.GetRow((View)c.Parent), Grid.GetColumn((View)c.Parent))));

            // The first image tapped opens the article about charging the car.
            screen = AppDriver.Tap("img/ev.jpg");
            Assert.Contains("> NewsPage]", screen);
            Assert.Contains("image: https://dinghy.example/img/ev.jpg", screen);
            Assert.Contains("Set the charger to start after ten in the evening.", screen);
            // "Les mer" opens the article's link, which the console phone prints as an OPEN line.
            Assert.Contains("OPEN https://dinghy.example/news/ev", AppDriver.Tap("Les mer"));

            AppDriver.Tap("<");
            screen = AppDriver.Tap("Se alle meldinger");
            Assert.Contains("AllMessages", screen);
            var newest = screen.IndexOf("New tariff from 1 October");
            // Messages are listed newest first. The newest must also appear after the start of the
            // screen, not at index 0 or missing.
            Assert.True(newest > 0 && newest < screen.IndexOf("Planned maintenance") && screen.IndexOf("Planned maintenance") < screen.IndexOf("Welcome to Dinghy"), screen);
            Assert.Contains("label: 25.09.20", screen);
            Phone.Quit();
        }

        [Fact]
        public void WithoutAConnectionNewsMessagesAndTheEstimateShowNoneAndDoNotCrash()
        {
            AppDriver.SignedIn();
            var dock = Settings.DockApiBase;
            // The estimate, the news page and the message list are all created while the base is
            // offline. The base is restored before the assertions.
            Settings.DockApiBase = ServerFixture.Offline;
            var estimate = new Pages.Overview.EstimatedCostThisMonth();
            Application.Current.MainPage = new NavigationPage(new MainNewsPage());
            AppDriver.Do("show");
            var messages = AppDriver.Tap("Se alle meldinger");
            Settings.DockApiBase = dock;
            // With no connection, the estimate shows the fallback texts from the resources instead
            // of figures.
            Assert.Equal((AppResources.ErrorMessageEstimate, AppResources.ErrorMessagePraise), (estimate.ErrorMessageEstimate, estimate.ErrorMessagePraise));
            Assert.DoesNotContain("Planned maintenance", messages);
            Assert.Empty(Phone.Crashes);
            Phone.Quit();
        }

        /// <summary>
        /// Depth-first over LogicalChildren: each child that is a T comes before any T found below
        /// it.
        /// </summary>
        private static IEnumerable<T> Descendants<T>(Element element) =>
            element.LogicalChildren.SelectMany(child => (child is T found ? new[] { found } : Enumerable.Empty<T>()).Concat(Descendants<T>(child)));
    }
}
