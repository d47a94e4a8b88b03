/*
 * Code-behind for a profile page that is its own binding context, so each property setter raises a
 * change notification and refreshes its XAML control. The constructor fills the address and meter
 * id from the current customer before the view is built. OnAppearing recomputes the last-update
 * text from the data loader every time the page is shown. Click handlers push detail pages without
 * a navigation bar, open a feedback popup, or, after confirmation, sign out and return to the
 * sign-in page.
 */
using System;
using System.Threading.Tasks;
using Dinghy.Common;
using Dinghy.Helpers;
using Dinghy.Interfaces;
using Dinghy.Pages.Partials;
using Dinghy.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dinghy.Pages.Profile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyProfile : BaseContentPage
    {
        private string _userFullname;
        private string _userAddress;
        private string _meterId;
        private string _houseHoldTypeImage;
        private string _updatedLast;

        public string HouseHoldTypeImage
        {
            get { return _houseHoldTypeImage; }
            set
            {
                _houseHoldTypeImage = value;
                OnPropertyChanged("HouseHoldTypeImage");
            }
        }

        public string UserAddress
        {
            get { return _userAddress; }
            set
            {
                _userAddress = value;
                OnPropertyChanged("UserAddress");
            }
        }

        public string UserFullname
        {
            get { return _userFullname.ToUpper(); }
            set
            {
                _userFullname = value;
                OnPropertyChanged("UserFullname");
            }
        }

        public string MeterId
        {
            get { return _meterId; }
            set
            {
                _meterId = value;
                OnPropertyChanged("MeterId");
            }
        }

        public string UpdatedLast
        {
            // Returns an empty string when nothing has been set yet, so the bound label gets an
            // empty string rather than null.
            get { return _updatedLast??""; }
            set
            {
                _updatedLast = value;
                OnPropertyChanged("UpdatedLast");
            }
        }
        

        public MyProfile()
        {
            UserAddress = MarketUserProvider.Customer.Address;
            MeterId = MarketUserProvider.Customer.MeterId;
            NavigationPage.SetHasNavigationBar(this, false);
            HouseHoldTypeImage = "icn_lightblue_leilighet.png";
            // BindingContext is assigned after InitializeComponent, so the XAML bindings resolve
            // against this page's properties once the controls exist.
            InitializeComponent();
            BindingContext = this;
        }

        private async void CustomerInformationClicked(object sender, EventArgs e)
        {
            // Each detail page hides its own navigation bar, since the bar is set per page and
            // this page's setting does not carry over.
            var secondPage = new UserInfo();
            NavigationPage.SetHasNavigationBar(secondPage, false);
            await Navigation.PushAsync(secondPage);
        }

        private async void HouseholdClicked(object sender, EventArgs e)
        {
            var secondPage = new MyHouse();
            NavigationPage.SetHasNavigationBar(secondPage, false);
            await Navigation.PushAsync(secondPage);
        }

        private async void LogoutClicked(object sender, EventArgs e)
        {
 
            bool answer = await DisplayAlert(AppResources.LogOut,AppResources.LogoutPromptQuestion,
                AppResources.LogOut, AppResources.Cancel);
            if (answer)
            {
                // Replacing MainPage with a new NavigationPage rooted at the sign-in page discards
                // the current navigation stack, so Back cannot return to the profile.
                Settings.IsFirst = true;
                B2cHelper.LogOut();
                Application.Current.MainPage = new NavigationPage(new SignInPage());
            }
        }

        private void EnergySubscriptionClicked(object sender, EventArgs e)
        {

        }

        private void FeedbackClicked(object sender, EventArgs e)
        {

        }

        protected override void OnAppearing()
        {
            GASCall.Track_App_Page(Title);

            var runs = DataLoader.LastRun;
            // A default DateTime means the loader has recorded no run, so the "update is running"
            // text is shown; otherwise the time is converted to local time and appended as
            // yyyy-MM-dd HH:mm.
            UpdatedLast = runs == new DateTime()
                ? AppResources.UpdateIsRunning
                : AppResources.DataWasLastUpdated + (string.Format(" {0}", runs.ToLocalTime().ToString("yyyy-MM-dd HH:mm")));
        }

        void OnGiveFeedbackClicked(object sender, System.EventArgs e)
        {
            // Resolves the feedback service from the app's service locator on each click rather
            // than holding a reference.
            App.ServiceLocator
                .Get<IFeedbackService>()
                .OpenPopup();
        }
    }
}
