/*
 * Fetches a household's profile, comparison, breakdown, estimation and consumption data from a
 * REST API, and saves its profile. The constructor builds one versioned URI per endpoint from
 * Settings.DockApiBase. Each request method then appends escaped query parameters, awaits a bearer
 * header for the signed-in account, calls RequestManager and wraps the result in a Response. Most
 * methods write the returned status into a DataStatus field before deciding on the data. The
 * profile calls also keep the last good profile in the static UserProfile, which all instances
 * share.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Dinghy.Common;
using Dinghy.Helpers;
using Dinghy.Models;

namespace Dinghy.Common
{
    public class DockProvider
    {
        /// <summary>
        /// Base of every endpoint URI. It is read from Settings.DockApiBase in the constructor,
        /// which throws if that setting is not a valid absolute URI.
        /// </summary>
        private readonly Uri ApiBase;

        /// <summary>
        /// Each endpoint is a path plus a version number, joined to the base by SetupApiRoutes.
        /// Changing one version constant moves only that endpoint: with base B, version 2 of
        /// /profile becomes B/v2/profile.
        /// </summary>
        private const string AuthenticationEndpoint = "/user";
        private const int AuthenticationEndpointVersion = 1;
        private Uri _authenticationUri;

        private const string BreakdownMonthEndpoint = "/breakdown/month";
        private const int BreakdownMonthEndpointVersion = 1;
        private Uri _breakdownMonthUri;

        private const string BreakdownWeekEndpoint = "/breakdown/week";
        private const int BreakdownWeekEndpointVersion = 2;
        private Uri _breakdownWeekUri;

        private const string MonthlyEstimationEndpoint = "/monthlyestimation";
        private const int MonthlyEstimationEndpointVersion = 2;
        private Uri _monthlyConsumptionEstimationUri;

        private const string ConsumptionYearEndpoint = "/consumption/year";
        private const int ConsumptionYearEndpointVersion = 1;
        private Uri _consumptionYearUri;

        private const string ConsumptionMonthEndpoint = "/consumption/month";
        private const int ConsumptionMonthEndpointVersion = 1;
        private Uri _consumptionMonthUri;

        private const string ConsumptionDayEndpoint = "/consumption/day";
        private const int ConsumptionDayEndpointVersion = 1;
        private Uri _consumptionDayUri;

        private const string ProfileEndpoint = "/profile";
        private const int ProfileEndpointVersion = 2;
        private Uri _profileUri;

        private const string ComparisonEndpoint = "/comparison";
        private const int ComparisonEndpointVersion = 1;
        private Uri _comparisonUri;

        private const string NewsEndpoint = "/news";
        private const int NewsEndpointVersion = 1;
        private Uri _newsUri;

        private const string MessageEndpoint = "/message";
        private const int MessageEndpointVersion = 1;
        private Uri _messageUri;

        /// <summary>
        /// Fallback profile returned by DefaultUserProfile; that getter hands out this same static
        /// instance on every call.
        /// </summary>
        private static UserProfile _defaultUserProfile = new UserProfile
        {
            houseType = HousingTypeEnum.Apartment,
            houseSize = HousingSizeEnum.Large,
            numberOfResidents = 0,
            heating = new HeatingOptions(),
            mainHeating = HeatingTypeEnum.ElectricRadiators,
            cooking = CookingTypeEnum.Electricity,
            numberOfElCars = 0,
            hasSolarPanels = false
        };

        /// <summary>
        /// Last profile that GetProfile or SaveProfile received with status OK. All instances share
        /// it, failed calls leave it unchanged, and it stays null until one call succeeds.
        /// </summary>
        public static UserProfile UserProfile { get; private set; }
        public static UserProfile DefaultUserProfile => _defaultUserProfile;

        /// <summary>
        /// The routes must exist before any request method runs, so they are built here once per
        /// instance.
        /// </summary>
        public DockProvider()
        {
            ApiBase = new Uri(Settings.DockApiBase);
            SetupApiRoutes();
        }

        /// <summary>
        /// Returns null when no signed-in account matches the sign-up/sign-in policy, and a bearer
        /// header from a silently acquired token otherwise. Exceptions from the token call are not
        /// caught here. Because the header is awaited inside each request call's argument list,
        /// such an exception reaches the caller before any request is sent.
        /// </summary>
        private static async Task<AuthenticationHeaderValue> GetDockAuthHeader()
        {
            var user = B2cHelper.GetUserByPolicy(App.PCA.Users, App.PolicySignUpSignIn);
            if (user == null)
            {
                return null;
            }
            var authResult = await App.PCA.AcquireTokenSilentAsync(App.Scopes, user);
            return new AuthenticationHeaderValue("bearer", authResult.AccessToken);
        }

        /// <summary>
        /// Every route follows the pattern base, then /v and the version, then the path. The
        /// version segment is appended directly after the base's text, including any path the base
        /// already carries.
        /// </summary>
        private void SetupApiRoutes()
        {
            _authenticationUri = new UriBuilder(string.Format("{0}/v{1}{2}",
                    ApiBase, AuthenticationEndpointVersion, AuthenticationEndpoint)).Uri;

            _breakdownMonthUri = new UriBuilder(string.Format("{0}/v{1}{2}",
                    ApiBase, BreakdownMonthEndpointVersion, BreakdownMonthEndpoint)).Uri;
            _breakdownWeekUri = new UriBuilder(string.Format("{0}/v{1}{2}",
                    ApiBase, BreakdownWeekEndpointVersion, BreakdownWeekEndpoint)).Uri;
            _consumptionYearUri = new UriBuilder(string.Format("{0}/v{1}{2}",
                    ApiBase, ConsumptionYearEndpointVersion, ConsumptionYearEndpoint)).Uri;
            _consumptionMonthUri = new UriBuilder(string.Format("{0}/v{1}{2}",
                    ApiBase, ConsumptionMonthEndpointVersion, ConsumptionMonthEndpoint)).Uri;
            _consumptionDayUri = new UriBuilder(string.Format("{0}/v{1}{2}",
                    ApiBase, ConsumptionDayEndpointVersion, ConsumptionDayEndpoint)).Uri;
            _monthlyConsumptionEstimationUri = new UriBuilder(string.Format("{0}/v{1}{2}",
                    ApiBase, MonthlyEstimationEndpointVersion, MonthlyEstimationEndpoint)).Uri;
            _profileUri = new UriBuilder(string.Format("{0}/v{1}{2}",
                    ApiBase, ProfileEndpointVersion, ProfileEndpoint)).Uri;
            _newsUri = new UriBuilder(string.Format("{0}/v{1}{2}",
                ApiBase, NewsEndpointVersion, NewsEndpoint)).Uri;
            _messageUri = new UriBuilder(string.Format("{0}/v{1}{2}",
                ApiBase, MessageEndpointVersion, MessageEndpoint)).Uri;
            _comparisonUri = new UriBuilder(string.Format("{0}/v{1}{2}",
                ApiBase, ComparisonEndpointVersion, ComparisonEndpoint)).Uri;
        }

        /// <summary>
        /// Serializes the profile to JSON and PUTs it with householdId as a query parameter. The
        /// status is recorded in DataStatus.ProfileDataStatus whatever its value.
        /// </summary>
        public async Task<Response<UserProfile>> SaveProfile(string householdId, UserProfile profileData)
        {

            var uri = new QueryStringBuilder(_profileUri)
                        .AddQueryParameter("householdId", householdId);

            var data = JObject.FromObject(profileData).ToString();

            // The URI and body are built before the auth header is awaited. A null header, meaning
            // no matching account, is still passed on.
            var response = await RequestManager.Put<UserProfile>(uri, data, await GetDockAuthHeader());
            UserProfile savedData = null;
            DataStatus.ProfileDataStatus = response.StatusCode;
            // Only an OK response updates the shared UserProfile and fills Data. Any other status
            // returns Data null and leaves the stored profile as it was. Unlike GetProfile,
            // CustomStatusCode is not copied into the result.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                savedData = response.Data;
                UserProfile = savedData;
            }

            return new Response<UserProfile>
            {
                StatusCode = response.StatusCode,
                Data = savedData
            };
        }

        public async Task<Response<UserProfile>> GetProfile(string householdId)
        {
            var uri = new QueryStringBuilder(_profileUri)
                    .AddQueryParameter("householdId", householdId);

            // Passes false as the cache flag that the other fetchers expose as useCached, so a
            // profile read does not ask for a cached result.
            var response = await RequestManager.Get<UserProfile>(uri, await GetDockAuthHeader(), false);

            UserProfile profileData = null;
            DataStatus.ProfileDataStatus = response.StatusCode;
            if (response.StatusCode == HttpStatusCode.OK)
            {
                profileData = response.Data;
                UserProfile = profileData;
            }
            return new Response<UserProfile>()
            {
                StatusCode = response.StatusCode,
                CustomStatusCode = response.CustomStatusCode,
                Data = profileData
            };
        }

        /// <summary>
        /// Follows the same flow as GetProfile, but writes ComparisonDataStatus, honours useCached
        /// and stores nothing in static state.
        /// </summary>
        public async Task<Response<ComparisonObject>> GetComparison(string householdId, bool useCached = true)
        {
            var uri = new QueryStringBuilder(_comparisonUri)
                    .AddQueryParameter("householdId", householdId);

            var response = await RequestManager.Get<ComparisonObject>(uri, await GetDockAuthHeader(), useCached);

            ComparisonObject profileData = null;
            DataStatus.ComparisonDataStatus = response.StatusCode;
            if (response.StatusCode == HttpStatusCode.OK)
            {
                profileData = response.Data;
            }
            return new Response<ComparisonObject>()
            {
                StatusCode = response.StatusCode,
                Data = profileData
            };
        }

        /// <summary>
        /// Messages and news are read with the cache flag false. They return response.Data with no
        /// status check and no DataStatus update, so callers get no status code from these two
        /// calls.
        /// </summary>
        public async Task<MessageItems> GetMessages()
        {
            var response = await RequestManager.Get<MessageItems>(_messageUri, await GetDockAuthHeader(), false);
            return response.Data;
        }

        public async Task<NewsItems> GetNews()
        {
            var response = await RequestManager.Get<NewsItems>(_newsUri, await GetDockAuthHeader(), false);
            return response.Data;
        }

        /// <summary>
        /// A year or month of -1 is replaced from the UTC clock, not from DateTimeHelper, so a
        /// CurrentDay override has no effect here. Each value is filled independently: month 5 with
        /// year -1 asks for month 5 of the current UTC year.
        /// </summary>
        public async Task<Response<Breakdown>> GetBreakdownMonth(string householdId, string unit = "energy", int year = -1, int month = -1, bool useCached = true)
        {
            if (year == -1)
            {
                year = DateTime.UtcNow.Year;
            }
            if (month == -1)
            {
                month = DateTime.UtcNow.Month;
            }
            // Each step wraps the previous Uri in a new QueryStringBuilder and appends one escaped
            // pair. This gives ?householdId=H&unit=energy&year=Y&month=M, in that order.
            var uri = new QueryStringBuilder(_breakdownMonthUri)
                        .AddQueryParameter("householdId", householdId);
            uri = new QueryStringBuilder(uri).AddQueryParameter("unit", unit);
            uri = new QueryStringBuilder(uri).AddQueryParameter("year", year.ToString());
            uri = new QueryStringBuilder(uri).AddQueryParameter("month", month.ToString());

            var response = await RequestManager.Get<Breakdown>(uri, await GetDockAuthHeader(), useCached);
            Breakdown data = null;
            // Month and week breakdowns share BreakdownDataStatus, so it holds the status of
            // whichever call finished last.
            DataStatus.BreakdownDataStatus = response.StatusCode;
            if (response.StatusCode == HttpStatusCode.OK)
            {
                data = response.Data;
            }
            return new Response<Breakdown>
            {
                StatusCode = response.StatusCode,
                Data = data
            };
        }

        /// <summary>
        /// Year, month and day are filled from the UTC clock independently and are not checked
        /// against each other. The resulting triple is sent as it stands.
        /// </summary>
        public async Task<Response<Breakdown>> GetBreakdownWeek(string householdId, string unit = "energy", int year = -1,
                int month = -1, int day = -1, bool useCached = true)
        {
            if (year == -1)
            {
                year = DateTime.UtcNow.Year;
            }
            if (month == -1)
            {
                month = DateTime.UtcNow.Month;
            }
            if (day == -1)
            {
                day = DateTime.UtcNow.Day;
            }
            var uri = new QueryStringBuilder(_breakdownWeekUri)
                        .AddQueryParameter("householdId", householdId);
            uri = new QueryStringBuilder(uri).AddQueryParameter("unit", unit);
            uri = new QueryStringBuilder(uri).AddQueryParameter("year", year.ToString());
            uri = new QueryStringBuilder(uri).AddQueryParameter("month", month.ToString());
            uri = new QueryStringBuilder(uri).AddQueryParameter("day", day.ToString());

            var response = await RequestManager.Get<Breakdown>(uri, await GetDockAuthHeader(), useCached);
            Breakdown data = null;
            DataStatus.BreakdownDataStatus = response.StatusCode;
            if (response.StatusCode == HttpStatusCode.OK)
            {
                data = response.Data;
            }
            return new Response<Breakdown>
            {
                StatusCode = response.StatusCode,
                Data = data
            };
        }

        /// <summary>
        /// Unlike the other fetchers, this returns response.Data for every status, not only OK, and
        /// sends no unit.
        /// </summary>
        public async Task<Response<Estimation>> GetMonthlyEstimation(string householdId, int year = -1, int month = -1, bool useCached = true)
        {
            if (year == -1)
            {
                year = DateTime.UtcNow.Year;
            }
            if (month == -1)
            {
                month = DateTime.UtcNow.Month;
            }
            var uri = new QueryStringBuilder(_monthlyConsumptionEstimationUri)
                        .AddQueryParameter("householdId", householdId);
            uri = new QueryStringBuilder(uri).AddQueryParameter("year", year.ToString());
            uri = new QueryStringBuilder(uri).AddQueryParameter("month", month.ToString());

            var response = await RequestManager.Get<Estimation>(uri, await GetDockAuthHeader(), useCached);
            DataStatus.EstimationDataStatus = response.StatusCode;

            return new Response<Estimation>
            {
                StatusCode = response.StatusCode,
                Data = response.Data
            };
        }

        public async Task<Response<BaseConsumption>> GetYearlyConsumption(string householdId, string unit = "energy", int year = -1,
            bool useCached = true)
        {
            if (year == -1)
            {
                year = DateTime.UtcNow.Year;
            }
            var uri = new QueryStringBuilder(_consumptionYearUri)
                        .AddQueryParameter("householdId", householdId);
            uri = new QueryStringBuilder(uri).AddQueryParameter("unit", unit);
            uri = new QueryStringBuilder(uri).AddQueryParameter("year", year.ToString());

            var response = await RequestManager.Get<BaseConsumption>(uri, await GetDockAuthHeader(), useCached);
            var data = response.Data;
            DataStatus.ConsumptionDataStatusSelectedYear = response.StatusCode;
            // A non-OK status, a missing body and a missing Consumption map all yield a new empty
            // BaseConsumption. The returned Data is therefore non-null in every case.
            if (response.StatusCode != HttpStatusCode.OK || data == null || data.Consumption == null)
            {
                data = new BaseConsumption();
            }
            else
            {
                // Rebuilds the map with entries added in ascending date order and every key marked
                // as UTC. SpecifyKind keeps the ticks, and DateTime equality ignores Kind, so
                // distinct source keys stay distinct and ToDictionary meets no duplicate.
                var orderedData = data.Consumption
                    .OrderBy(date => date.Key)
                    .ToDictionary(value => MakeUtcDateTime(value.Key), value => value.Value);
                data.Consumption = orderedData;
            }
            return new Response<BaseConsumption>
            {
                StatusCode = response.StatusCode,
                Data = data
            };
        }

        /// <summary>
        /// Only the Kind label changes. A Local or Unspecified key of 00:00 stays 00:00 and is then
        /// read as UTC, with no time-zone conversion.
        /// </summary>
        private DateTime MakeUtcDateTime(DateTime dt)
        {
            if (dt.Kind == DateTimeKind.Utc)
            {
                return dt;
            }
            return DateTime.SpecifyKind(dt, DateTimeKind.Utc);
        }

        /// <summary>
        /// Follows the same flow as GetYearlyConsumption, with unit required and month added. The
        /// Consumption map is returned in the order and Kind the response carries, without
        /// reordering.
        /// </summary>
        public async Task<Response<BaseConsumption>> GetMonthlyConsumption(string householdId, string unit, int year = -1,
            int month = -1, bool useCached = true)
        {
            if (year == -1)
            {
                year = DateTime.UtcNow.Year;
            }
            if (month == -1)
            {
                month = DateTime.UtcNow.Month;
            }
            var uri = new QueryStringBuilder(_consumptionMonthUri)
                        .AddQueryParameter("householdId", householdId);
            uri = new QueryStringBuilder(uri).AddQueryParameter("unit", unit);
            uri = new QueryStringBuilder(uri).AddQueryParameter("year", year.ToString());
            uri = new QueryStringBuilder(uri).AddQueryParameter("month", month.ToString());

            var response = await RequestManager.Get<BaseConsumption>(uri, await GetDockAuthHeader(), useCached);
            var data = response.Data;
            DataStatus.ConsumptionDataStatusSelectedMonth = response.StatusCode;
            if (response.StatusCode != HttpStatusCode.OK || data == null || data.Consumption == null)
            {
                data = new BaseConsumption();
            }
            return new Response<BaseConsumption>
            {
                StatusCode = response.StatusCode,
                Data = data
            };
        }
        /// <summary>
        /// Requests DateTimeHelper.CurrentDay. Without an override this trails today by one or two
        /// days, depending on the UTC hour; when an override is set, it is used as is.
        /// </summary>
        public async Task<Response<BaseConsumption>> GetDailyConsumption(string householdId, string unit, bool useCached = true)
        {
            var day = DateTimeHelper.CurrentDay;
            return await GetDailyConsumption(householdId, unit, day, useCached);
        }

        /// <summary>
        /// Only the calendar year, month and day of datetime are sent; its time of day and Kind do
        /// not change the request.
        /// </summary>
        public async Task<Response<BaseConsumption>> GetDailyConsumption(string householdId, string unit, DateTime datetime, bool useCached = true)
        {
            var uri = new QueryStringBuilder(_consumptionDayUri)
                        .AddQueryParameter("householdId", householdId);
            uri = new QueryStringBuilder(uri).AddQueryParameter("unit", unit);
            uri = new QueryStringBuilder(uri).AddQueryParameter("year", datetime.Year.ToString());
            uri = new QueryStringBuilder(uri).AddQueryParameter("month", datetime.Month.ToString());
            uri = new QueryStringBuilder(uri).AddQueryParameter("day", datetime.Day.ToString());

            var response = await RequestManager.Get<BaseConsumption>(uri, await GetDockAuthHeader(), useCached);
            var data = response.Data;
            DataStatus.ConsumptionDataStatusSelectedDay = response.StatusCode;
            if (response.StatusCode != HttpStatusCode.OK || data == null || data.Consumption == null)
            {
                data = new BaseConsumption();
            }

            return new Response<BaseConsumption>
            {
                StatusCode = response.StatusCode,
                Data = data
            };
        }
    }
}
