/*
 * Collects the main heating choice during onboarding and passes it on together with the housing
 * type, size, number of occupants and heating options chosen earlier. Continuing requires a
 * selection. Skipping instead saves a default profile for the customer's household and replaces
 * the app's root page, showing a loader while saving and restoring the form with an error if
 * saving fails.
 */
using System;
using System.Net.Http;

using Dinghy.Common;
using Dinghy.Models;
using Dinghy.Resx;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dinghy.Pages.Onboarding
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnboardingPage3 : BaseContentPage
    {
        /// <summary>
        /// Earlier answers are set only by the four-argument constructor; the parameterless
        /// constructor leaves them at their enum defaults.
        /// </summary>
        HousingTypeEnum _type;
        HousingSizeEnum _size;
        NumberEnum _numberLiving;
        HeatingOptions _heating;

        string _errorMessage;

		/// <summary>
		/// The page is its own BindingContext, so raising PropertyChanged here refreshes the error
		/// text shown in the page.
		/// </summary>
		public string ErrorMessage
		{
			get => _errorMessage;
			set
			{
				_errorMessage = value;
				OnPropertyChanged(nameof(ErrorMessage));
			}
		}

        public OnboardingPage3()
		{
			InitializeComponent();

            BindingContext = this;
			NavigationPage.SetHasNavigationBar(this, false);
		}
		public OnboardingPage3(HousingTypeEnum type, HousingSizeEnum size, NumberEnum num, HeatingOptions heating)
		{
            _type = type;
            _size = size;
            _numberLiving = num;
            _heating = heating;

			InitializeComponent();
            // This must follow InitializeComponent, because MainHeatingSelected exists only
            // afterwards; it disables every option not among the heating choices passed in.
            MainHeatingSelected.DisableOptionsThatAreNotChosen(heating);
            BindingContext = this;
			NavigationPage.SetHasNavigationBar(this, false);
		}

        async void NextOnboarding(object sender, EventArgs e)
        {
            var mainHeatingSelected = MainHeatingSelected.GetSelectedElement();
            // Empty means nothing is selected, so the page shows an error and stays put.
            if (mainHeatingSelected == HeatingTypeEnum.Empty)
            {
                // User has not selected a heating option
                ErrorMessage = AppResources.EnterAllFieldsError;
                return;
            }

            await Navigation.PushAsync(new OnboardingPage4(_type, _size, _numberLiving, _heating, mainHeatingSelected));

			// The event is tracked only after the push to the next page completes.
			GASCall.Track_App_Event(
				GAEventCategory.ButtonPress,
				"Onboarding side 2 Hovedoppvarming",
				mainHeatingSelected.ToString());
        }

        async void JumpToNextEmpty(object sender, System.EventArgs e)
        {
            try
            {
                var dockProvider = new DockProvider();
                ContentContainer.IsVisible = false;
				ActivityLoader.IsRunning = true;
				ActivityLoader.IsVisible = true;
				HoppOverLabel.IsVisible = false;

				try
				{
					await dockProvider.SaveProfile(MarketUserProvider.Customer.HouseholdId, DockProvider.DefaultUserProfile);
					// Setting MainPage replaces the whole onboarding navigation stack.
					Application.Current.MainPage = new AppNavigationPage();
				}
                catch(HttpRequestException)
                {
                    ContentContainer.IsVisible = true;
                    ActivityLoader.IsRunning = false;
                    ActivityLoader.IsVisible = false;
                    HoppOverLabel.IsVisible = true;
					ErrorMessage = AppResources.OnboardingInternetError;
                    return;
                }
            }
            catch (Exception ex)
            {
                // Any other exception restores the form the same way, and shows the exception text
                // when debugging is enabled.
                if (Helpers.Settings.DebugEnabled)
                    await this.DisplayAlert("Exception:", ex.ToString(), "Dismiss");
                
                ContentContainer.IsVisible = true;
                ActivityLoader.IsRunning = false;
                ActivityLoader.IsVisible = false;
                HoppOverLabel.IsVisible = true;
                ErrorMessage = AppResources.OnboardingInternetError;

                return;
            }
        }
    }
}
