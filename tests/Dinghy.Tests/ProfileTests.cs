/*
 * Drives the signed-in app through its profile tab with text commands and checks the screen text
 * that comes back. It covers the household details and the customer information page, a logout
 * that asks first and still holds after a restart, and the feedback popup that appends to a log in
 * phone storage. Each test starts with AppDriver.SignedIn and quits the phone at its end. The
 * tests share the collection's server, so they run one at a time.
 */
using System.Text.RegularExpressions;
using ConsolePhone;
using Dinghy.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace Dinghy.Tests
{
    [Collection("app")]
    public class ProfileTests
    {
        /// <summary>
        /// The fixture is requested but not kept, because these tests reach the server only through
        /// the settings the fixture already set.
        /// </summary>
        public ProfileTests(ServerFixture server)
        {
        }

        [Fact]
        public void ProfileTabShowsTheHouseholdAndOpensCustomerInformation()
        {
            AppDriver.SignedIn();
            var screen = AppDriver.Do("tap 4"); // the tabs are numbered first: [4] is "Min profil"
            Assert.Contains("label: Storgata 12\nlabel: Måler-ID\nlabel: 707057500000680631", screen);
            // The update time changes on every run, so only its shape is checked: a date and a
            // minute-precision time, followed by a line break.
            Assert.Matches(new Regex(@"label: Data ble sist oppdatert \d{4}-\d\d-\d\d \d\d:\d\d\n"), screen);

            screen = AppDriver.Tap("Kundeinformasjon");
            Assert.Contains("> UserInfo", screen);
            Assert.Contains("label: Navn\nlabel: KARI NORDMANN", screen);
            Assert.Contains("label: Telefon\nlabel: 41234567", screen);
            Assert.Contains("label: Adresse\nlabel: Storgata 12", screen);
            Assert.Contains("label: Kundenummer\nlabel: 68063", screen);
            Assert.Contains("label: Måler-ID\nlabel: 707057500000680631", screen);
            // Tapping "<" goes back, and the navigation stack must show the profile page again.
            Assert.Contains("NavigationPage[MyProfile \"Min Profil\"]", AppDriver.Tap("<"));
            Phone.Quit();
        }

        [Fact]
        public void LogoutAsksFirstAndThenSignsOutForTheNextStartToo()
        {
            AppDriver.SignedIn();
            // The data folder is read before the restart, so the second start uses the same phone
            // storage and can show whether the sign-out was kept.
            var storage = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            AppDriver.Do("tap 4");
            Assert.Contains("ALERT Logg ut: Er du sikker på at du vil logge ut? [Logg ut/Avbryt]", AppDriver.Tap("Logg ut"));
            // Cancelling the alert leaves the profile page showing and keeps the one signed-in
            // account.
            Assert.Contains("NavigationPage[MyProfile", AppDriver.Do("alert cancel"));
            Assert.Single(App.PCA.Users);

            AppDriver.Tap("Logg ut");
            AppDriver.Do("alert accept");
            Assert.IsType<SignInPage>(((NavigationPage)Application.Current.MainPage).RootPage);
            Assert.Empty(App.PCA.Users);
            Phone.Quit();

            // Starting again with an account on the same storage still lands on sign-in, so the
            // logout is persisted and not just held in memory.
            AppDriver.Start("tester@mail.example", storage);
            Assert.IsType<SignInPage>(((NavigationPage)Application.Current.MainPage).RootPage);
            Phone.Quit();
        }

        [Fact]
        public void GiveFeedbackSendsTheTypedTextAndClosesThePopup()
        {
            AppDriver.SignedIn();
            AppDriver.Do("tap 4");
            Assert.Contains("popup: FeedbackPopup", AppDriver.Tap("button: Gi tilbakemelding"));
            // The type command addresses the editor by the number the screen gives it.
            AppDriver.Do("type " + AppDriver.Number("editor:") + " Fine app, more graphs please");
            AppDriver.Tap("Send");
            Assert.Empty(PopupNavigation.PopupStack);
            // The log line ends with a tab and then the typed text, so only its end is compared.
            Assert.EndsWith("\tFine app, more graphs please\n", File.ReadAllText(Path.Combine(Phone.StorageFolder, "feedback.log")));
            Phone.Quit();
        }
    }
}
