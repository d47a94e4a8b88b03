/*
 * Signs a market user in against a second API and holds the result in static state shared across
 * instances. Login stores Sid, Provider and Comment, while DebugLogin sets only the first two.
 * ValidateMobileEmailAndRegisterToken and VerifyToken read these statics, so one of the login
 * methods must run first in the process. An OK Login or VerifyToken assigns Customer, whose setter
 * rewrites matching household ids and then starts a DataLoader update. Requests go through
 * RequestManager with no auth header, and each instance builds its routes from
 * Helpers.Settings.MarketUserApiBase.
 */
using System.Net;
using System.Threading.Tasks;
using Dinghy.Common;
using Dinghy.Models.MarketUser;
using Newtonsoft.Json.Linq;
using Dinghy.Models;
using Plugin.Settings;
using System.Globalization;
using System;

namespace Dinghy.Common
{
    public class MarketUserProvider
    {
        /// <summary>
        /// These stay unset until Login or DebugLogin runs. The token calls send whatever values
        /// are stored here, and a null value goes out as an empty parameter.
        /// </summary>
        static string Sid; 
        static string Provider;
        static string Comment;

        private readonly Uri MarketUserApiBase;

        static Dinghy.Models.MarketUser.Household _customer;
        public static Dinghy.Models.MarketUser.Household Customer
        {
            get
            {
                return _customer;
            }
            // The id is rewritten first and DataLoader.Update(false) is called afterwards, so
            // anything reading Customer during that update sees the rewritten id. A null
            // assignment skips the rewrite but still triggers the update.
            private set
            {
                _customer = value;
                // An id with this prefix is replaced by HouseholdIds.A.
                if (Customer != null && Customer.HouseholdId.StartsWith("garranor", StringComparison.CurrentCulture))
                {
                    Customer.HouseholdId = HouseholdIds.A;
                }

                new DataLoader().Update(false);
            }
        }

        private const string LoginEndpoint = "/login";
        private const int LoginEndpointVersion = 1;
        private Uri _loginUri;

        private const string UserVerificationEndpoint = "/user";
        private const int UserVerificationEndpointVersion = 3;
        private Uri _userVerificationUri;

        private const string TokenEndpoint = "/token";
        private const int TokenEndpointVersion = 1;
        private Uri _tokenUri;


        public MarketUserProvider()
        {
            MarketUserApiBase = new Uri(Helpers.Settings.MarketUserApiBase);
            SetupApiRoutes();
        }

        private void SetupApiRoutes()
        {
            _loginUri = new UriBuilder(string.Format("{0}/v{1}{2}",
                                                     MarketUserApiBase, LoginEndpointVersion, LoginEndpoint)).Uri;
            _userVerificationUri = new UriBuilder(string.Format("{0}/v{1}{2}",
                                                                MarketUserApiBase, UserVerificationEndpointVersion, UserVerificationEndpoint)).Uri;
            _tokenUri = new UriBuilder(string.Format("{0}/v{1}{2}",
                                                     MarketUserApiBase, TokenEndpointVersion, TokenEndpoint)).Uri;
        }
        /// <summary>
        /// Sets only Sid and Provider; Comment keeps its earlier value and Customer is not touched.
        /// </summary>
        public void DebugLogin()
        {
            Sid = "ja";
            Provider = "ja";
        }
        /// <summary>
        /// The sid, provider and comment are stored before the request, so the token calls still
        /// use them even when this login fails.
        /// </summary>
        public async Task<HttpStatusCode> Login(string sid, string provider, string comment)
        {
            Sid = sid;
            Provider = provider;
            Comment = comment;
            var uri = new QueryStringBuilder(_loginUri)
                        .AddQueryParameter("sid", sid);
            uri = new QueryStringBuilder(uri).AddQueryParameter("provider", provider);

            var response = await RequestManager.Get<Dinghy.Models.MarketUser.Household>(uri, null, false);
            // No response gives InternalServerError, and a response without Data gives NoContent
            // whatever its status. Otherwise the server status is returned, with Customer set only
            // when that status is OK.
            if (response == null)
            {
                return HttpStatusCode.InternalServerError;
            }
            if (response.Data == null)
            {
                return HttpStatusCode.NoContent;
            }
            if (response.StatusCode == HttpStatusCode.OK)
            {
                Customer = response.Data;
            }
            return response.StatusCode;
        }

        public async Task<Response<object>> ValidateMobileEmailAndRegisterToken(string mobileEmail)
        {
            // Null becomes empty, so the request carries an empty authCode either way.
            if (string.IsNullOrEmpty(mobileEmail))
            {
                mobileEmail = string.Empty;
            }
            var uri = new QueryStringBuilder(_tokenUri)
                .AddQueryParameter("sid", Sid);
            uri = new QueryStringBuilder(uri).AddQueryParameter("authCode", mobileEmail);
            uri = new QueryStringBuilder(uri).AddQueryParameter("provider", Provider);
            uri = new QueryStringBuilder(uri).AddQueryParameter("comment", Comment);

            // Only the exact culture name nb-NO sends isEnglish=false. Any other name, such as
            // nn-NO or plain nb, sends true.
            if (CultureInfo.CurrentCulture.Name == "nb-NO")
            {
                uri = new QueryStringBuilder(uri).AddQueryParameter("isEnglish", "false");
            }
            else
            {
                uri = new QueryStringBuilder(uri).AddQueryParameter("isEnglish", "true");
            }

            var response = await RequestManager.Get<RegisterToken>(uri, null, false);
            // Both StatusCode and HttpStatusCode are taken from response.StatusCode, and the
            // RegisterToken body is not passed on.
            return new Response<object>
            {
                CustomStatusCode = response.CustomStatusCode,
                Message = response.Message,
                StatusCode = response.StatusCode,
                HttpStatusCode = response.StatusCode
            };
        }

        public async Task<Response<object>> VerifyToken(string mobileEmail, string token)
        {
            var uri = new QueryStringBuilder(_userVerificationUri)
                        .AddQueryParameter("sid", Sid);
            uri = new QueryStringBuilder(uri).AddQueryParameter("authCode", mobileEmail);
            uri = new QueryStringBuilder(uri).AddQueryParameter("provider", Provider);
            uri = new QueryStringBuilder(uri).AddQueryParameter("token", token);

            // Unlike the other calls in this class, this one passes true for the cache flag.
            var response = await RequestManager.Get<Dinghy.Models.MarketUser.Household>(uri, null, true);

            // Customer is replaced only on OK. HttpStatusCode is copied from the response's own
            // field here, unlike the token call, which fills it from StatusCode.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                Customer = response.Data;
            }

            return new Response<object>
            {
                CustomStatusCode = response.CustomStatusCode,
                HttpStatusCode = response.HttpStatusCode,
                StatusCode = response.StatusCode,
                Message = response.Message
            };
        }
    }
}
