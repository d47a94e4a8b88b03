/*
 * Finishes onboarding by collecting the electric car, solar panel and cooking answers and joining
 * them with the housing answers handed over from earlier pages. It then saves the resulting
 * profile for the customer's household. The page is its own binding context, so setting
 * ErrorMessage shows text in the view. EndOnboarding checks the form, sends analytics events and
 * shows a loader while saving. It then replaces the main page on success or restores the form with
 * an error on a network failure.
 */
using System;
using System.Net.Http;
using Dinghy.Common;
using Dinghy.Helpers;
using Dinghy.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dinghy.Pages.Onboarding
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnboardingPage4 : BaseContentPage
    {
        private HousingTypeEnum _type;
        private HousingSizeEnum _size;
        private NumberEnum _numberLiving;
        private HeatingOptions _heating;
        private HeatingTypeEnum _mainHeating;
        private string _errorMessage;

        /// <summary>
        /// Raising property change here is what makes the bound error text refresh, since the page
        /// binds to itself.
        /// </summary>
        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                _errorMessage = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The housing fields keep their enum defaults (numeric value zero) when this constructor
        /// is used.
        /// </summary>
        public OnboardingPage4()
        {
            InitializeComponent();
            BindingContext = this;
            NavigationPage.SetHasNavigationBar(this, false);
        }

        public OnboardingPage4(HousingTypeEnum type, HousingSizeEnum size, NumberEnum num,
            HeatingOptions heating, HeatingTypeEnum mainHeating)
        {
            _type = type;
            _size = size;
            _numberLiving = num;
            _heating = heating;
            _mainHeating = mainHeating;

            InitializeComponent();
            BindingContext = this;
            NavigationPage.SetHasNavigationBar(this, false);
        }

        /// <summary>
        /// Because this is async void, exceptions are caught here rather than passed to the caller.
        /// </summary>
        private async void EndOnboarding(object sender, EventArgs e)
        {
            try
            {
                // Cleared before validation, so it stays false even when the form is incomplete
                // and the method returns early.
                Settings.TriggerOnboarding = false;
                var selectedElCars = ElCarsSelected.GetSelectedElement();
                var selectedSolarPanel = SolarPanelSelected.GetSelectedElement();
                var selectedCooking = CookingSelected.GetSelectedElement();

                // Empty means the question is unanswered; return before anything is tracked or
                // saved.
                if (selectedCooking == CookingTypeEnum.Empty || selectedElCars == NumberEnum.Empty ||
                    selectedSolarPanel == YesNoEnum.Empty)
                {
                    ErrorMessage = Resx.AppResources.EnterAllFieldsError;
                    return;
                }

                var dock = new DockProvider();

                var userProfile = new UserProfile
                {
                    houseType = _type,
                    houseSize = _size,
                    numberOfResidents = _numberLiving.GetHashCode(),
                    heating = _heating,
                    mainHeating = _mainHeating,
                    cooking = selectedCooking,
                    numberOfElCars = selectedElCars.GetHashCode(),
                    hasSolarPanels = selectedSolarPanel.GetHashCode() == 1,
                };

                GASCall.Track_App_Event(GAEventCategory.ButtonPress, "Onboarding side 3 Elbiler", selectedElCars.ToString());
                GASCall.Track_App_Event(GAEventCategory.ButtonPress, "Onboarding side 2 Solcellepaneler", selectedSolarPanel.ToString());
                GASCall.Track_App_Event(GAEventCategory.ButtonPress, "Onboarding side 2 Matlaging", selectedCooking.ToString());

                // The form is hidden while saving. On success no restore is needed because the
                // main page is replaced.
                ActivityLoader.IsRunning = true;
                ActivityLoader.IsVisible = true;
                ContentContainer.IsVisible = false;
                try
                {
                    await dock.SaveProfile(MarketUserProvider.Customer.HouseholdId, userProfile);
                    // Cleared only after the save succeeds, so a failed save leaves the first-run
                    // flag set.
                    Settings.IsFirst = false;
                    App.Current.MainPage = new AppNavigationPage();
                    return;
                }
                catch (HttpRequestException)
                {
                    ActivityLoader.IsRunning = false;
                    ActivityLoader.IsVisible = false;
                    ContentContainer.IsVisible = true;
                    ErrorMessage = Resx.AppResources.OnboardingInternetError;
                    // The user stays on the restored form to try again.
                    return;
                }
            }
            catch (Exception ex)
            {
                // Without debug mode the exception is swallowed and the user is redirected below
                // with no message.
                if (Settings.DebugEnabled)
                {
                    await DisplayAlert("Exception:", ex.ToString(), "Dismiss");
                }
            }    
            
            // Reached after an exception other than a network error; not after the incomplete-form
            // return, a network error or a successful save.
            LoginHelper.RedirectToLoginOrMainPage();
        }
    }
}
