/*
 * Sets up MSAL sign-in against a B2C authority built from the tenant and policy, runs a cleanup
 * keyed to a stored version, and on Android and iOS applies the device culture to resources. It
 * then works out from persisted properties whether this is a first launch, shows a busy page and
 * lets LoginHelper choose between login and the main page.
 */
using Dinghy.Helpers;
using Dinghy.Pages;
using Dinghy.Pages.Partials;
using Dinghy.Resx;
using Microsoft.Identity.Client;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Globalization;

namespace Dinghy
{
    public partial class App : Application
    {               
        public static ServiceLocator ServiceLocator = new ServiceLocator();

        public static string Tenant = "sampletenant.example";
        public static string ClientID = "YOUR-CLIENT-ID";
        public static string PolicySignUpSignIn = "B2C_1_sample-login";
        public static PublicClientApplication PCA = null;
        public static string[] Scopes = { "https://sampletenant.example/dock/user_impersonation" };

        /// <summary>
        /// Static initializers run in textual order, so Tenant is already set here and Authority,
        /// declared after, can read AuthorityBase.
        /// </summary>
        public static string AuthorityBase =
            $"https://login.microsoftonline.com/tfp/{Tenant}/";
        public static string Authority = $"{AuthorityBase}{PolicySignUpSignIn}";
        public static UIParent UiParent = null;

        public static CultureInfo LocaleConverter;

        public static int ScreenWidth;

        public static bool IsNewUser;

        public App()
        {
            PCA = new PublicClientApplication(ClientID, Authority);
            // The redirect scheme is built from ClientID.
            PCA.RedirectUri = $"msal{ClientID}://auth";

            CleanupHelper.RunCleanup(Settings.CleanupCompletedVersion);

            InitializeLocale();
            if (Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS)
            {
                var culture = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
                AppResources.Culture = culture;
                DependencyService.Get<ILocalize>().SetLocale(culture);
            }

            InitializeComponent();

            // On the first launch the key is missing, so IsNewUser becomes true while false is
            // stored; later launches read false.
            if (Application.Current.Properties.ContainsKey("NewUser"))
            {
                IsNewUser = (bool)Current.Properties["NewUser"];
            }
            else
            {
                Current.Properties.Add("NewUser", false);
                IsNewUser = true;
            }

            // BusyPage fills MainPage while LoginHelper decides which page follows.
            MainPage = new BusyPage();
            LoginHelper.RedirectToLoginOrMainPage();
        }

        protected override void OnStart()
        {
            
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }

        void InitializeLocale()
        {
            // Fixed culture, independent of the device locale set in the constructor.
            LocaleConverter = new CultureInfo("nb-NO");
        }
    }
}
