/*
 * Runs the household profile editor in two ways. The first test goes through the signed-in app: it
 * reads household 68063's profile rows, changes the main heating in the popup and checks the
 * result on the server. The second test drives a SettingsPopup directly and checks the value each
 * setting reports through OnSaved. The first test writes to the shared server, so it reads the
 * saved profile beforehand and puts it back in finally, even when an assertion fails.
 */
using System.Text;
using ConsolePhone;
using Dinghy.Events;
using Dinghy.Models;
using Dinghy.Models.Enums;
using Dinghy.Pages.Partials;
using Dinghy.Pages.Profile.Popup;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace Dinghy.Tests
{
    [Collection("app")]
    public class MyHouseTests
    {
        private readonly ServerFixture _server;

        public MyHouseTests(ServerFixture server) => _server = server;

        [Fact]
        public void MyHouseShowsTheProfileAndSavesAnotherMainHeatingAmongTheProfilesHeating()
        {
            // The raw JSON of the saved profile, restored after the test.
            var original = Profile();
            try
            {
                AppDriver.SignedIn();
                AppDriver.Do("tap 4"); // the tabs are numbered first: [4] is "Min profil"
                var screen = AppDriver.Tap("Min husstand");
                // The expected rows are the profile the server holds for household 68063. Each
                // label must be directly followed by its value line.
                foreach (var row in new[] { "Boligtype\n  label: Enebolig", "Boligstørrelse\n  label: 81-100 m2", "Antall beboere\n  label: 4",
                    "Oppvarming\n  label: Flere", "Hovedoppvarming\n  label: Panelovner", "Matlaging\n  label: Strøm",
                    "Antall elbiler\n  label: 0", "Solcellepaneler\n  label: Nei" })
                    Assert.Contains("label: " + row + "\n", screen);

                AppDriver.Tap("icn_minhusstand_hovedoppvarming");
                // The heating popup must be the only popup, and its HousingHeating is the first
                // child of its StackLayout content.
                var heating = (HousingHeating)((StackLayout)PopupNavigation.PopupStack.Single().Content).Children[0];
                Assert.Equal(HeatingTypeEnum.ElectricRadiators, heating.SelectedHeating);
                // District heating is not among the profile's heating types, so tapping it leaves
                // the selection as it was.
                AppDriver.Tap("Fjernvarme"); // not among the profile's heating
                Assert.Equal(HeatingTypeEnum.ElectricRadiators, heating.SelectedHeating);
                AppDriver.Tap("Vedovn");
                // Ok closes the popup and saves the profile. The new value then shows on the page
                // and is stored on the server.
                screen = AppDriver.Tap("button: Ok");
                Assert.Empty(PopupNavigation.PopupStack);
                Assert.Contains("label: Hovedoppvarming\n  label: Vedovn\n", screen);
                Assert.Equal(HeatingTypeEnum.WoodBurningStove, JsonConvert.DeserializeObject<UserProfile>(Profile()).mainHeating);
                Phone.Quit();
            }
            finally
            {
                Profile(original);
            }
        }

        /// <summary>Household 68063's saved profile on the server; given a body, saves that and returns the answer.</summary>
        private string Profile(string body = null)
        {
            using var client = new HttpClient();
            var uri = $"{_server.Api}/v2/profile?householdId=68063";
            var request = body == null ? new HttpRequestMessage(HttpMethod.Get, uri)
                : new HttpRequestMessage(HttpMethod.Put, uri) { Content = new StringContent(body, Encoding.UTF8, "application/json") };
            return new StreamReader(client.Send(request).Content.ReadAsStream()).ReadToEnd();
        }

        [Fact]
        public void SettingsPopupSavesTheChosenValueOfEachSetting()
        {
            // Starts the app with no account and without signing in, so the popup can be pushed
            // directly over the start screen.
            AppDriver.Start(null);
            // One popup is reused for every case. Each Opened call sets it up for one setting
            // before it is pushed.
            var popup = new SettingsPopup();
            SettingsTypeChangeCarrier saved = null;
            popup.OnSaved += (sender, e) => saved = (SettingsTypeChangeCarrier)e;
            var profileHeating = new HeatingOptions { ElectricRadiators = true, HeatPump = true };
            // Each case gives the call that opens the setting, the text to tap, and the type and
            // value that OnSaved should report. Multiple-choice heating reports a null Chosen.
            var cases = new (Action open, string tap, TypeSettingEnum type, Enum chosen)[]
            {
                (() => popup.HousingTypeOpened(HousingTypeEnum.House), "icn_white_hytte", TypeSettingEnum.HousingType, HousingTypeEnum.Cabin),
                (() => popup.HousingSizeOpened(HousingSizeEnum.Small), "100+ m2", TypeSettingEnum.HousingSize, HousingSizeEnum.XLarge),
                (() => popup.NumLivingOpened(NumberEnum.Two), "5+", TypeSettingEnum.NumLiving, NumberEnum.Five),
                (() => popup.MainHeatingTypeOpened(HeatingTypeEnum.ElectricRadiators, profileHeating), "Varmepumpe", TypeSettingEnum.HousingMainHeating, HeatingTypeEnum.HeatPump),
                (() => popup.CookingTypeOpened(CookingTypeEnum.Electricity), "Gass", TypeSettingEnum.HousingCooking, CookingTypeEnum.Gas),
                (() => popup.NumElCarsOpened(NumberEnum.Zero), "4+", TypeSettingEnum.HousingElCars, NumberEnum.Four),
                (() => popup.SolarPanelsOpened(YesNoEnum.No), "Ja", TypeSettingEnum.HousingSolarPanels, YesNoEnum.Yes),
                (() => popup.HeatingTypeOpened(profileHeating), "Gasspeis", TypeSettingEnum.HousingHeating, null),
            };
            foreach (var (open, tap, type, chosen) in cases)
            {
                // Cleared before each case, so a case whose Ok raises no OnSaved cannot pass on
                // the previous case's value.
                saved = null;
                open();
                PopupNavigation.PushAsync(popup);
                // The screen is redrawn so that the pushed popup is on Screen before Tap searches
                // it.
                AppDriver.Do("show");
                AppDriver.Tap(tap);
                AppDriver.Tap("button: Ok");
                Assert.Equal((type, chosen), (saved.TypeSetting, saved.Chosen));
                Assert.Empty(PopupNavigation.PopupStack);
            }
            // After the last case, the carrier holds the profile's two options plus the gas
            // fireplace that was just tapped.
            var options = Assert.IsType<SettingsTypeChangeCarrierMultipleChoice>(saved).HeatingOptions;
            Assert.True(options.ElectricRadiators && options.HeatPump && options.GasFireplace && !options.WoodBurningStove);
            Assert.False(profileHeating.GasFireplace); // the profile's options change only through OnSaved
            Phone.Quit();
        }
    }
}
