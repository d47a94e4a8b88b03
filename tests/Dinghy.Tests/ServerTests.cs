/*
 * Exercises the server's contract through the app's DockProvider and MarketUserProvider. It checks
 * that year, month and day consumption add up to each other and that breakdown percentages total
 * 100. It covers profiles that are missing, rejected or saved and read back. It verifies a phone
 * number with a code read from the server's outbox, after which login succeeds and the customer's
 * household is set. The constructor replaces App.PCA for each test instance.
 */
using System.Net;
using Dinghy.Common;
using Dinghy.Models;
using Microsoft.Identity.Client;
using Xunit;

namespace Dinghy.Tests
{
    /// <summary>The server stand-in's contract, through the app's own providers.</summary>
    [Collection("app")]
    public class ServerTests
    {
        private readonly ServerFixture _server;

        public ServerTests(ServerFixture server)
        {
            _server = server;
            // A new client application per test means accounts signed in by earlier tests in the
            // collection are not carried into this one.
            App.PCA = new PublicClientApplication(App.ClientID, App.Authority);
        }

        [Fact]
        public async Task YearMonthAndDayConsumptionAgree()
        {
            var dock = new DockProvider();
            var month = new DateTime(2024, 3, 1);
            var year = (await dock.GetYearlyConsumption("68063", "energy", 2024, false)).Data.Consumption;
            var days = (await dock.GetMonthlyConsumption("68063", "energy", 2024, 3, false)).Data.Consumption;
            var hours = (await dock.GetDailyConsumption("68063", "energy", new DateTime(2024, 3, 5), false)).Data.Consumption;
            // Expected counts: 12 months in the year, 31 days in March 2024 and 24 hours on 5
            // March.
            Assert.Equal(12, year.Count);
            Assert.Equal(31, days.Count);
            Assert.Equal(24, hours.Count);
            // The March total and the sum of its days may differ by at most 2 either way; the same
            // tolerance applies to 5 March and its hours.
            Assert.InRange(year[month] - days.Values.Sum(), -2, 2);
            Assert.InRange(days[new DateTime(2024, 3, 5)] - hours.Values.Sum(), -2, 2);

            // With no data for 2010, the provider answers NotFound, records that status in
            // DataStatus.ConsumptionDataStatusSelectedYear and leaves Consumption null.
            var none = await dock.GetYearlyConsumption("68063", "cost", 2010, false);
            Assert.Equal(HttpStatusCode.NotFound, none.StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, DataStatus.ConsumptionDataStatusSelectedYear);
            Assert.Null(none.Data.Consumption);
        }

        [Fact]
        public async Task BreakdownPercentagesSumTo100WithOther()
        {
            var breakdown = (await new DockProvider().GetBreakdownMonth("68063", "cost", 2024, 2, false)).Data;
            // The last argument of Assert.Equal is a decimal precision: both values are rounded to
            // one place before comparing.
            Assert.Equal(100, breakdown.Values.Sum(c => c.PercentOfTotalUsage), 1);
            Assert.Contains(breakdown.Values, c => c.Category == "other");
        }

        [Fact]
        public async Task ProfileIsMissingNotConnectedOrSaved()
        {
            var dock = new DockProvider();
            // The two lookups expect custom code "456" and BadRequest. A third household is then
            // saved and read back field by field.
            Assert.Equal("456", (await dock.GetProfile("510205")).CustomStatusCode);
            Assert.Equal(HttpStatusCode.BadRequest, (await dock.GetProfile("376939")).StatusCode);

            var profile = new UserProfile
            {
                houseType = HousingTypeEnum.Cabin, houseSize = HousingSizeEnum.Small, numberOfResidents = 3,
                heating = new HeatingOptions { HeatPump = true }, mainHeating = HeatingTypeEnum.HeatPump,
                cooking = CookingTypeEnum.Gas, numberOfElCars = 1, hasSolarPanels = true
            };
            Assert.Equal(HttpStatusCode.OK, (await dock.SaveProfile("510203", profile)).StatusCode);
            var saved = (await dock.GetProfile("510203")).Data;
            Assert.Equal((HousingTypeEnum.Cabin, HeatingTypeEnum.HeatPump, CookingTypeEnum.Gas, 3, 1, true),
                (saved.houseType, saved.mainHeating, saved.cooking, saved.numberOfResidents, saved.numberOfElCars, saved.hasSolarPanels));
        }

        [Fact]
        public async Task TokenVerificationLinksTheAccount()
        {
            var users = new MarketUserProvider();
            // Login fails before verification; the same call at the end succeeds once the verified
            // number has linked the account.
            Assert.NotEqual(HttpStatusCode.OK, await users.Login("test-sid", "test-idp", "Test"));
            // An unregistered number is Forbidden, and another number is expected to give custom
            // code "409".
            Assert.Equal(HttpStatusCode.Forbidden, (await users.ValidateMobileEmailAndRegisterToken("99999999")).HttpStatusCode);
            Assert.Equal("409", (await users.ValidateMobileEmailAndRegisterToken("93456789")).CustomStatusCode);

            Assert.Equal(HttpStatusCode.OK, (await users.ValidateMobileEmailAndRegisterToken("46789012")).HttpStatusCode);
            Assert.Equal(HttpStatusCode.Forbidden, (await users.VerifyToken("46789012", "000000")).HttpStatusCode);
            // The fixed code "000000" is refused, while the last code written to the outbox is
            // accepted and sets Customer.HouseholdId.
            Assert.Equal(HttpStatusCode.OK, (await users.VerifyToken("46789012", _server.LastCode())).HttpStatusCode);
            Assert.Equal("510201", MarketUserProvider.Customer.HouseholdId);
            Assert.Equal(HttpStatusCode.OK, await users.Login("test-sid", "test-idp", "Test"));
        }
    }
}
