/*
 * Runs the app from a cold start through sign-in, code verification, onboarding and the not-linked
 * page, checking after each step which page is shown. Dispose quits the phone after every test, so
 * each test begins with AppDriver.Start or AppDriver.SignedIn. Verification codes come from the
 * fixture's outbox through LastCode. Saved profiles are read back from the server with
 * DockProvider on a pool thread.
 */
using ConsolePhone;
using Dinghy.Helpers;
using Dinghy.Models;
using Dinghy.Pages;
using Dinghy.Pages.Onboarding;
using Xamarin.Forms;
using Xunit;

namespace Dinghy.Tests
{
    /// <summary>Sign in, user verification, onboarding and the not-linked page, from the start.</summary>
    [Collection("app")]
    public class SignInTests : IDisposable
    {
        private readonly ServerFixture _server;

        public SignInTests(ServerFixture server) => _server = server;

        public void Dispose() => Phone.Quit();

        /// <summary>
        /// When the main page is a NavigationPage its top page is returned; otherwise the main page
        /// itself is returned.
        /// </summary>
        private static Page Shown => Application.Current.MainPage is NavigationPage nav ? nav.CurrentPage : Application.Current.MainPage;

        /// <summary>
        /// The entry number is looked up again for the code, because the screen has changed after
        /// the first value was typed.
        /// </summary>
        private string Verify(string authCode)
        {
            AppDriver.Do($"type {AppDriver.Number("entry:")} {authCode}");
            return AppDriver.Do($"type {AppDriver.Number("entry:")} {_server.LastCode()}");
        }

        [Fact]
        public void FirstStartCleansUpAndCancelledSignInReturnsToSignIn()
        {
            // A start with no account counts as a first start: the cleanup version is recorded,
            // onboarding is flagged and the sign-in page is shown.
            AppDriver.Start(null);
            Assert.Equal("2.2.0", Settings.CleanupCompletedVersion);
            Assert.True(Settings.TriggerOnboarding);
            Assert.IsType<SignInPage>(Shown);

            // Without an account, the sign-in attempt returns to the sign-in page and leaves its
            // button enabled.
            var screen = AppDriver.Tap("Logg inn");
            Assert.IsType<SignInPage>(Shown);
            Assert.Contains("button: Logg inn", screen);
            Assert.DoesNotContain("(disabled)", screen);
        }

        [Fact]
        public void AccountWithoutProviderIsLetInOnlyAsTester()
        {
            AppDriver.SignedIn();
            Assert.IsType<AppNavigationPage>(Application.Current.MainPage);

            // An account with no sign-in provider is turned away with the connection error and
            // stays on sign-in.
            AppDriver.Start("lokal@mail.example");
            var screen = AppDriver.Tap("Logg inn");
            Assert.IsType<SignInPage>(Shown);
            Assert.Contains("Noe gikk galt... Sjekk tilkoblingen og prøv igjen", screen);
        }

        [Fact]
        public void VerificationErrorsThenOnboardingSavesTheChoices()
        {
            // The fresh storage is kept so the restart at the end reuses it.
            var storage = ServerFixture.Fresh("phone");
            AppDriver.Start("kari@mail.example", storage);
            AppDriver.Tap("Logg inn");
            Assert.IsType<UserVerificationPage>(Shown);
            // Tapping next with an empty field gives an inline message, shows no alert and leaves
            // the button enabled.
            var untyped = AppDriver.Tap("Neste");
            Assert.Contains("Vennligst skriv inn gyldig epost eller telefonnummer", untyped);
            Assert.DoesNotContain("ALERT", untyped);
            Assert.DoesNotContain("(disabled)", untyped);
            // "type 1" addresses control 1 and checks each answer in turn: text that is neither
            // email nor phone, an unregistered number, a value with no subscription, then an
            // accepted email whose code is checked twice.
            Assert.Contains("Vennligst skriv inn gyldig epost eller telefonnummer", AppDriver.Do("type 1 hello"));
            Assert.Contains("403: There are no users registered", AppDriver.Do("type 1 99999999"));
            Assert.Contains("No subscription found", AppDriver.Do("type 1 237749"));
            AppDriver.Do("type 1 ola.hansen@mail.example");
            Assert.Contains("403: The verification code is not correct", AppDriver.Do("type 1 000000"));
            AppDriver.Do($"type 1 {_server.LastCode()}");
            Assert.IsType<OnboardingPage>(Shown);

            // The first onboarding page refuses to move on until every field is filled.
            Assert.Contains("Vennligst fyll ut alle feltene.", AppDriver.Tap("Neste"));
            AppDriver.Tap("Leilighet");
            AppDriver.Tap("41-80 m2");
            AppDriver.Tap("label: 2");
            AppDriver.Tap("Neste");
            AppDriver.Tap("Panelovner");
            AppDriver.Tap("Varmepumpe");
            AppDriver.Tap("Neste");
            Assert.IsType<OnboardingPage3>(Shown);
            // On the third page, Varmekabler on its own does not pass; after Varmepumpe it moves
            // on, and the saved main heating below is HeatPump.
            AppDriver.Tap("Varmekabler");
            Assert.Contains("Vennligst fyll ut alle feltene.", AppDriver.Tap("Neste"));
            AppDriver.Tap("Varmepumpe");
            AppDriver.Tap("Neste");
            AppDriver.Tap("label: 1");
            AppDriver.Tap("Ja");
            AppDriver.Tap("Gass");
            // A save without a connection keeps the form, to try again.
            var dock = Settings.DockApiBase;
            Settings.DockApiBase = ServerFixture.Offline;
            var offline = AppDriver.Tap("Ok");
            // The setting is restored before the second Ok, so the retry reaches the server and
            // saves the profile.
            Settings.DockApiBase = dock;
            Assert.IsType<OnboardingPage4>(Shown);
            Assert.Contains(Resx.AppResources.OnboardingInternetError, offline);
            AppDriver.Tap("Ok");
            Assert.IsType<AppNavigationPage>(Application.Current.MainPage);

            // The profile is read back for the household that the verified address linked, and
            // each onboarding choice is compared.
            var saved = Profile("96745");
            Assert.Equal((HousingTypeEnum.Apartment, HousingSizeEnum.Medium, 2, HeatingTypeEnum.HeatPump, CookingTypeEnum.Gas, 1, true),
                (saved.houseType, saved.houseSize, saved.numberOfResidents, saved.mainHeating, saved.cooking, saved.numberOfElCars, saved.hasSolarPanels));
            Assert.True(saved.heating.ElectricRadiators && saved.heating.HeatPump && !saved.heating.HeatingCables);

            Phone.Quit();
            // A restart without an account on the same storage goes straight to the tabs, so the
            // sign-in was persisted.
            AppDriver.Start(null, storage);
            Assert.IsType<AppNavigationPage>(Application.Current.MainPage);
        }

        [Fact]
        public void SkipSavesTheDefaultProfile()
        {
            AppDriver.Start("ola@mail.example");
            AppDriver.Tap("Logg inn");
            Verify("41122334");
            AppDriver.Tap("Neste");
            // Skipping onboarding saves DockProvider.DefaultUserProfile, and the main heating and
            // house type are compared with it.
            AppDriver.Tap("Hopp over");
            Assert.IsType<AppNavigationPage>(Application.Current.MainPage);
            var saved = Profile("510206");
            Assert.Equal(Common.DockProvider.DefaultUserProfile.mainHeating, saved.mainHeating);
            Assert.Equal(Common.DockProvider.DefaultUserProfile.houseType, saved.houseType);
        }

        [Fact]
        public void VerifiedHouseholdRoutesToTabsOrTheNotLinkedPage()
        {
            AppDriver.Start("nora@mail.example");
            AppDriver.Tap("Logg inn");
            Verify("395378");
            Assert.IsType<AppNavigationPage>(Application.Current.MainPage);

            AppDriver.Start("lars@mail.example");
            AppDriver.Tap("Logg inn");
            Verify("lars.johansen@mail.example");
            // The second verified account has no linked household and lands on the not-linked
            // page.
            Assert.IsType<NoTorlatroConnectionErrorPage>(Application.Current.MainPage);

            // Retrying keeps the not-linked page, while switching user signs out, returns to
            // sign-in and empties App.PCA.Users.
            AppDriver.Tap("Prøv på nytt");
            Assert.IsType<NoTorlatroConnectionErrorPage>(Application.Current.MainPage);
            AppDriver.Tap("Bytt bruker");
            Assert.IsType<SignInPage>(Shown);
            Assert.Empty(App.PCA.Users);
        }

        /// <summary>The saved profile, read off the phone's main thread so that it does not wait on itself.</summary>
        private static UserProfile Profile(string householdId) =>
            Task.Run(() => new Common.DockProvider().GetProfile(householdId)).Result.Data;
    }
}
