/*
 * Runs the sign-in screen: on appearing it tries to get a token silently, and the button starts an
 * interactive sign-in instead. Either way, the result goes to UpdateSignInState, which parses the
 * ID token, passes it to LoginHelper.TryLogin and makes the page matching the login result the
 * app's root. The page is its own binding context, so IsRequesting and LoginEnabled raise change
 * notifications for the XAML bindings. SetSignInState switches these flags and the button text
 * between the busy and idle states.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dinghy.Common;
using Dinghy.Pages.Onboarding;
using Dinghy.Helpers;
using Microsoft.Identity.Client;
using Dinghy.Enums;

namespace Dinghy.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignInPage : BaseContentPage
    {
        readonly MarketUserProvider _marketUserProvider;
        readonly DockProvider _dockProvider;
        bool _isRequesting;
        bool _loginEnabled;

        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged, so bound controls
        /// always refresh.
        /// </summary>
        public bool IsRequesting
        {
            get
            {
                return _isRequesting;
            }
            set
            {
                _isRequesting = value;
                OnPropertyChanged(nameof(IsRequesting));
            }
        }

        public bool LoginEnabled
        {
            get
            {
                return _loginEnabled;
            }
            set
            {
                _loginEnabled = value;
                OnPropertyChanged(nameof(LoginEnabled));
            }
        }

        public SignInPage()
        {
            _dockProvider = new DockProvider();
            _marketUserProvider = new MarketUserProvider();
            InitializeComponent();
            // Bindings in the XAML resolve against this page's own IsRequesting and LoginEnabled
            // properties.
            BindingContext = this;
            ResponseLabel.Text = "";
            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override async void OnAppearing()
        {
            GASCall.Track_App_Page(this.Title);
            this.btnSignInSignOut.Text = Resx.AppResources.SignIn;
            try { 
                SetSignInState(true);
                // Uses the cached account for the sign-up/sign-in policy. Any failure, such as no
                // cached account, drops into the catch, which leaves the page idle and ready for a
                // manual sign-in.
                var result = await App.PCA.AcquireTokenSilentAsync(App.Scopes, B2cHelper.GetUserByPolicy(App.PCA.Users, App.PolicySignUpSignIn), App.Authority, false);
                await UpdateSignInState(true, result);
            }catch
            {
                // A null result makes UpdateSignInState only reset the page to the idle sign-in
                // state.
                await UpdateSignInState(false, null);
            }
        }

        async void OnSignInSignOut(object sender, EventArgs e)
        {
            try
            {
                SetSignInState(true);
                // The busy page replaces the root while the interactive prompt is open. On an
                // exception the catch puts this page back, wrapped in a new NavigationPage.
                App.Current.MainPage = new BusyPage();
                AuthenticationResult ar = await App.PCA.AcquireTokenAsync(App.Scopes, B2cHelper.GetUserByPolicy(App.PCA.Users, App.PolicySignUpSignIn), App.UiParent);
                await UpdateSignInState(true, ar);
            }
            catch (Exception ex)
            {
                App.Current.MainPage = new NavigationPage(this);
                // An exception whose message contains this code returns with no alert. A
                // MsalException with ErrorCode "authentication_canceled" also gets no alert. Every
                // other exception, including non-MSAL ones, is shown in full.
                if (ex.Message.Contains("AADB2C90118"))
                {
                    return;
                }
                else if( (ex as MsalException)?.ErrorCode != "authentication_canceled")
                {
                    await DisplayAlert("Exception:", ex.ToString(), "Dismiss");
                }
            }
        }

        void SetSignInState(bool isSigningIn)
        {
            // With true the button shows the signing-in text and is disabled through LoginEnabled.
            // With false it is enabled again and shows the sign-in text.
            if (isSigningIn)
            {
                IsRequesting = true;
                LoginEnabled = false;
                this.btnSignInSignOut.Text = Resx.AppResources.SigningIn;
            }
            else
            {
                IsRequesting = false;
                LoginEnabled = true;
                this.btnSignInSignOut.Text = Resx.AppResources.SignIn;
            }
        }

        async Task UpdateSignInState(bool isSignedIn, AuthenticationResult ar)
        {
            ResponseLabel.Text = "";
            IsRequesting = true;
            if (ar == null)
            {
                SetSignInState(false);
                return;
            }
            var result = await LoginHelper.TryLogin(B2cHelper.ParseIdToken(ar.IdToken));
            // Each known login result replaces the app root with a new page, so this page is no
            // longer shown. Only the default case keeps the user here.
            switch (result)
            {
                case LoginResult.NotLinkedToMarketUser:
                    App.Current.MainPage = new NavigationPage(new UserVerificationPage());
                    break;
                case LoginResult.AuthenticatedNewUser:
                    App.Current.MainPage = new NavigationPage(new OnboardingPage());
                    break;
                case LoginResult.AuthenticatedReturningUser:
                    App.Current.MainPage = new AppNavigationPage();
                    break;
                case LoginResult.NotLinkedToTorlatro:
                    App.Current.MainPage = new NoTorlatroConnectionErrorPage();
                    break;
                default:
                    ResponseLabel.Text = "Noe gikk galt... Sjekk tilkoblingen og prøv igjen";
                    // Puts this page back as the root so the error text can be seen; the
                    // interactive path had already replaced the root with BusyPage. A page already
                    // shown is left as it is, or its appearing would sign in silently again.
                    SetSignInState(false);
                    if ((App.Current.MainPage as NavigationPage)?.RootPage != this)
                        App.Current.MainPage = new NavigationPage(this);
                    break;
            }
            // Runs after every case. In the default case SetSignInState has already cleared the
            // flag.
            IsRequesting = false;
        }
    }
}
