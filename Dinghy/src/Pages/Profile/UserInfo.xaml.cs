/*
 * Shows the current customer's profile details, read from MarketUserProvider.Customer, as bindable
 * properties on a page that is its own binding context. Each setter raises a change notification
 * so bound views refresh, and the page pops itself off the navigation stack when NavigateBack
 * runs.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dinghy.Common;
using Dinghy.Pages.Partials;
namespace Dinghy.Pages.Profile
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class UserInfo : BaseContentPage
	{
		private string _userFullname;
		private string _userAddress;
		private string _meterId;
		private string _userPhoneNumber;
		private string _userCustomerNumber;

		public UserInfo ()
		{

			// Values are copied before InitializeComponent and before BindingContext is set, so
			// bindings read them once the context is assigned below.
			UserFullname = MarketUserProvider.Customer.FullName;
			UserPhoneNumber = MarketUserProvider.Customer.Phone;
			UserAddress = MarketUserProvider.Customer.Address;
			UserCustomerNumber = MarketUserProvider.Customer.HouseholdId;
			MeterId = MarketUserProvider.Customer.MeterId;

			InitializeComponent ();
			BindingContext = this;
		}

		protected override void OnAppearing()
		{
			// Reports a page view under the page's Title on every appearance, not just the first.
			GASCall.Track_App_Page(Title);
		}

		public string UserAddress { 
			get { return _userAddress; }
			set { _userAddress = value; OnPropertyChanged("UserAddress"); } 
		}

		public string UserFullname { 

			get {
				// Uppercases only on read, leaving the stored value unchanged; for example "ann
				// lee" displays as "ANN LEE", and a null name stays null instead of throwing.
				return _userFullname?.ToUpper ();
			}

			set { 
				_userFullname = value; 
				OnPropertyChanged ("UserFullname");
			} 
		}

		public string MeterId { 				
			get { return _meterId; }
			set { _meterId = value; OnPropertyChanged("MeterId"); }
		}

		public string UserPhoneNumber { 

			get { return _userPhoneNumber; }
			set { 
				_userPhoneNumber = value; 
				OnPropertyChanged ("UserPhoneNumber");
			} 
		}

		public string UserCustomerNumber {

			get { return _userCustomerNumber; }
			set { 
				_userCustomerNumber = value; 
				OnPropertyChanged ("UserCustomerNumber");
			} 
		}

		async void NavigateBack(object sender, EventArgs e)
		{
			// Removes this page from the navigation stack, returning to the previous page.
			await Navigation.PopAsync();
		}
	}
}
