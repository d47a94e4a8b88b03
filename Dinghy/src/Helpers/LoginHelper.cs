/*
 * Decides which page the app opens on after sign-in. RedirectToLoginOrMainPage gets an ID token
 * silently from the MSAL client, passes it to TryLogin, and maps the returned LoginResult to a new
 * main page. TryLogin logs in to the market-user backend, then reads the profile for
 * MarketUserProvider.Customer's household from DockProvider to tell new, returning and unlinked
 * users apart. TryLogin and TryGetValidToken turn failures into a result value instead of
 * throwing.
 */
using Dinghy.Common;
using Dinghy.Enums;
using Dinghy.Models;
using Dinghy.Pages;
using Dinghy.Pages.Onboarding;
using Microsoft.Identity.Client;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Dinghy.Helpers {
    public static class LoginHelper {

        /**
         * Handles checking if the user is a real user by checking if the miniumum data for
         * a user exists in our backend.
         * 
         * @return The result of the login attempt
         */
        public static async Task<LoginResult> TryLogin(B2cJwtIdToken user) {
            try {
                // Fail loginAttempt if user._provider is null. 
                if (String.IsNullOrEmpty(user.Provider)) {
                    // A token without a provider is rejected unless it belongs to one fixed test
                    // e-mail. That account gets placeholder subject and provider values so the
                    // backend login can go ahead.
                    if (user.Emails.Contains("tester@mail.example")) {
                        user.Subject = "ja";
                        user.Provider = "ja";
                    } else
                        return LoginResult.NotAuthenticated;
                }

                var marketUserProvider = new MarketUserProvider();
                // The display name joins first name, last name and first e-mail with spaces,
                // trimmed at the ends. Any non-OK status means the account isn't linked.
                var result = await marketUserProvider.Login(user.Subject, user.Provider,
                    $"{user.FirstName} {user.LastName} {user.Emails.FirstOrDefault()}".Trim());

                if (result != HttpStatusCode.OK) {
                    return LoginResult.NotLinkedToMarketUser;
                }

                var resUser = new UserProfile();
                try {
                    var dockProvider = new DockProvider();
                    // Reads the static Customer after the login above. A null Customer throws
                    // here, passes the inner catch and ends as Error in the outer one.
                    var response = await dockProvider.GetProfile(MarketUserProvider.Customer.HouseholdId);

                    // The custom code is checked before the HTTP status, so it decides the result
                    // even when the status is BadRequest.
                    if (response.CustomStatusCode == "456") {
                        //no users for this household exists. They need to onboard.
                        return LoginResult.AuthenticatedNewUser;
                    } else if (response.StatusCode == HttpStatusCode.BadRequest) {
                        return LoginResult.NotLinkedToTorlatro;
                    } else {
                        resUser = response.Data;
                    }
                } catch (HttpRequestException) {
                    // Only a failed HTTP request is handled here: it is reported to analytics and
                    // ends as Error. Other exceptions fall through to the outer catch.
                    GASCall.Track_App_Exception("Kunne ikke logge inn, fikk ikke kontakt med Dock.", true);
                    return LoginResult.Error;
                }

                // A missing profile, or one without valid data, also sends the user to onboarding.
                if (resUser == null || !resUser.containsValidData()) {
                    return LoginResult.AuthenticatedNewUser;
                } else {
                    return LoginResult.AuthenticatedReturningUser;
                }
            } catch (Exception) {
                // Any other exception, including one from the market-user login, yields Error.
                return LoginResult.Error;
            }
        }

        /**
         * Tries to fetch a valid token. Refreshes token if needed.
         * 
         * @return A task with the result of the fetch, will return null if none exists
         */
        public static async Task<B2cJwtIdToken> TryGetValidToken() {
            try {
                // Picks the cached account for the sign-up/sign-in policy.
                var user = B2cHelper.GetUserByPolicy(App.PCA.Users, App.PolicySignUpSignIn);

                // GET should return null if not found
                if (user == null) {
                    return null;
                }

                // Silent acquisition may refresh the token. When user interaction is needed it
                // throws an MsalException, which ends as null below.
                var result = await App.PCA.AcquireTokenSilentAsync(App.Scopes, user);

                if (result.User != null) {
                    // Returns the parsed ID-token claims, not the access token.
                    return B2cHelper.ParseIdToken(result.IdToken);
                }

                return null;
            } catch (MsalException) {
                return null;
            }
        }

        /// <summary>
        /// Being async void, it returns to the caller at the first await and only swaps
        /// Application.Current.MainPage once the token and login checks finish.
        /// </summary>
        public async static void RedirectToLoginOrMainPage() {
            var token = await TryGetValidToken();

            if (token != null) {
                // Returning users get AppNavigationPage without a NavigationPage wrapper. Error
                // and any other result fall to the default sign-in page.
                switch(await TryLogin(token)) {
                    case LoginResult.NotLinkedToMarketUser:
                        Application.Current.MainPage = new NavigationPage(new UserVerificationPage());
                        break;
                    case LoginResult.AuthenticatedNewUser:
                        Application.Current.MainPage = new NavigationPage(new OnboardingPage());
                        break;
                    case LoginResult.AuthenticatedReturningUser:
                        Application.Current.MainPage = new AppNavigationPage();
                        break;
                    case LoginResult.NotLinkedToTorlatro:
                        Application.Current.MainPage = new NoTorlatroConnectionErrorPage();
                        break;
                    case LoginResult.NotAuthenticated:
                        Application.Current.MainPage = new NavigationPage(new SignInPage());
                        break;
                    default:
                        Application.Current.MainPage = new NavigationPage(new SignInPage());
                        break;
                }
            } else {
                //Not a valid login
                Application.Current.MainPage = new NavigationPage(new SignInPage());
            }
        }
    }
}
