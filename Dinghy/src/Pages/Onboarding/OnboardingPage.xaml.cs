/*
 * Runs the first onboarding step: the page binds to itself so the XAML can show ErrorMessage.
 * NextOnboarding requires a choice in all three selectors before pushing OnboardingPage2 with
 * those choices. JumpToNextEmpty skips onboarding by saving a default profile for the customer's
 * household and then replacing the app's main page. If the save fails, the page restores its form
 * and shows an internet error.
 */
using Dinghy.Common;
using System;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dinghy.Pages.Onboarding
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnboardingPage : BaseContentPage
    {
        private string _errorMessage;
        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                // Raising the change notification after storing the value is what updates the
                // bound error text, since the page is its own binding context.
                _errorMessage = value;
                OnPropertyChanged("ErrorMessage");
            }
        }

        public OnboardingPage()
        {
            InitializeComponent();
            // Binding to the page itself lets XAML bindings resolve ErrorMessage without a
            // separate view model.
            BindingContext = this;
            NavigationPage.SetHasNavigationBar(this, false);
        }


        async void NextOnboarding(object sender, EventArgs e)
        {
            var houseTypeSelected = TypeSelected.GetSelectedElement();
            var houseSizeSelected = SizeSelected.GetSelectedElement();
            var numLivingSelected = NumSelected.GetSelectedElement();
            // Empty means no choice was made; any single missing choice blocks navigation.
            if(houseTypeSelected == Models.HousingTypeEnum.Empty || houseSizeSelected == Models.HousingSizeEnum.Empty || numLivingSelected == Models.NumberEnum.Empty)
            {
                ErrorMessage = Resx.AppResources.EnterAllFieldsError;
                return;
            }
            await Navigation.PushAsync(new OnboardingPage2(houseTypeSelected, houseSizeSelected, numLivingSelected));
            // These analytics events are sent only after the push has completed, and they record
            // each choice by its enum name.
            GASCall.Track_App_Event(GAEventCategory.ButtonPress, "Onboarding side 1 Hustype", houseTypeSelected.ToString());
            GASCall.Track_App_Event(GAEventCategory.ButtonPress, "Onboarding side 1 Husstørrelse", houseSizeSelected.ToString());
            GASCall.Track_App_Event(GAEventCategory.ButtonPress, "Onboarding side 1 Antall beboere", numLivingSelected.ToString());
        }

        async void JumpToNextEmpty(object sender, EventArgs e)
        {
            try
            {
                var dockProvider = new DockProvider();
                // The form and skip label are hidden and the loader shown while the save runs.
                // Every failure path reverses exactly these four settings.
                ContentContainer.IsVisible = false;
                ActivityLoader.IsRunning = true;
                ActivityLoader.IsVisible = true;
                HoppOverLabel.IsVisible = false;
                try
                {
                    await dockProvider.SaveProfile(MarketUserProvider.Customer.HouseholdId, DockProvider.DefaultUserProfile);
                    // Assigning MainPage replaces the whole navigation stack instead of pushing,
                    // so the onboarding pages are no longer reachable with back navigation.
                    Application.Current.MainPage = new AppNavigationPage();
                    return;
                }
                catch (HttpRequestException)
                {
                    ContentContainer.IsVisible = true;
                    ActivityLoader.IsRunning = false;
                    ActivityLoader.IsVisible = false;
                    HoppOverLabel.IsVisible = true;
                    ErrorMessage = Resx.AppResources.OnboardingInternetError;
                    return;
                }
            }
            catch (Exception ex)
            {
                // Other exceptions reach this handler. The full exception text is shown only when
                // debugging is enabled, but the user always gets the same internet error as a
                // failed request.
                if (Helpers.Settings.DebugEnabled)
                {
                    await DisplayAlert("Exception:", ex.ToString(), "Dismiss");
                }
                ContentContainer.IsVisible = true;
                ActivityLoader.IsRunning = false;
                ActivityLoader.IsVisible = false;
                HoppOverLabel.IsVisible = true;
                ErrorMessage = Resx.AppResources.OnboardingInternetError;
                return;
            }
        }
    }
}
