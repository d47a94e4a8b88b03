/*
 * Second onboarding step. It reads the heating options and passes them, with the housing type,
 * size and household count from the earlier step, to the third step. It can also skip the rest of
 * onboarding by saving a default profile and replacing the app's root page. The page is its own
 * binding context, so setting ErrorMessage updates the view.
 */
using System;
using System.Net.Http;
using Dinghy.Common;
using Dinghy.Helpers;
using Dinghy.Models;
using Dinghy.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dinghy.Pages.Onboarding
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnboardingPage2 : BaseContentPage
    {
        private HousingTypeEnum _type;
        private HousingSizeEnum _size;
        private NumberEnum _numberLiving;
        private string _errorMessage;

        public string ErrorMessage
        {
            get => _errorMessage;

            set
            {
                _errorMessage = value;
                // With no argument, the caller's member name ("ErrorMessage") is raised, which
                // refreshes the bound error text.
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// This constructor leaves _type, _size and _numberLiving at their enum defaults, and those
        /// defaults are later forwarded to OnboardingPage3.
        /// </summary>
        public OnboardingPage2()
        {
            InitializeComponent();
            BindingContext = this;
            NavigationPage.SetHasNavigationBar(this, false);
        }

        public OnboardingPage2(HousingTypeEnum type, HousingSizeEnum size, NumberEnum num)
        {
            _type = type;
            _size = size;
            _numberLiving = num;
            InitializeComponent();
            BindingContext = this;
            NavigationPage.SetHasNavigationBar(this, false);
        }

        private async void NextOnboarding(object sender, EventArgs e)
        {
            var heatingSelected = HeatingSelected.GetSelectedHeatingOptions();
            // With no heating option chosen, the user stays on this page and an error is shown.
            if (!heatingSelected.AtLeastOneIsSelected())
            {
                ErrorMessage = AppResources.EnterAllFieldsError;
                return;
            }

            await Navigation.PushAsync(new OnboardingPage3(_type, _size, _numberLiving, heatingSelected));
            // The event is tracked only after PushAsync completes.
            GASCall.Track_App_Event(GAEventCategory.ButtonPress, "Onboarding side 2 Oppvarming", heatingSelected.ToString());
        }

        private async void JumpToNextEmpty(object sender, EventArgs e)
        {
            try
            {
                var dockProvider = new DockProvider();
                // While the default profile saves, the content and label are hidden and a running
                // loader is shown.
                ContentContainer.IsVisible = false;
                ActivityLoader.IsRunning = true;
                ActivityLoader.IsVisible = true;
                HoppOverLabel.IsVisible = false;

                try
                {
                    await dockProvider.SaveProfile(MarketUserProvider.Customer.HouseholdId, DockProvider.DefaultUserProfile);
                    // Assigning MainPage replaces the whole onboarding navigation stack instead of
                    // pushing a page onto it.
                    Application.Current.MainPage = new AppNavigationPage();
                }
                catch (HttpRequestException)
                {
                    // On a network failure the normal view is restored so the user can try again.
                    ContentContainer.IsVisible = true;
                    ActivityLoader.IsRunning = false;
                    ActivityLoader.IsVisible = false;
                    HoppOverLabel.IsVisible = true;
                    ErrorMessage = AppResources.OnboardingInternetError;
                }
            }
            catch (Exception ex)
            {
                // Any other exception restores the same view, and the full exception text appears
                // only in debug mode.
                if (Settings.DebugEnabled)
                {
                    await DisplayAlert("Exception:", ex.ToString(), "Dismiss");
                }

                ContentContainer.IsVisible = true;
                ActivityLoader.IsRunning = false;
                ActivityLoader.IsVisible = false;
                HoppOverLabel.IsVisible = true;
                ErrorMessage = AppResources.OnboardingInternetError;
            }
        }
    }
}
