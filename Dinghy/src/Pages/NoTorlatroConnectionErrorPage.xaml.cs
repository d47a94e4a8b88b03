/*
 * Error page whose two handlers each replace the app's root page with a new sign-in page in a new
 * navigation stack.
 */
using System;
using Dinghy.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Dinghy.Pages {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NoTorlatroConnectionErrorPage: ContentPage {

		public NoTorlatroConnectionErrorPage () {
			InitializeComponent ();
		}

		void OnLogOutClicked(object sender, EventArgs e) {
			// Only this handler signs out first; retry keeps the existing session.
			B2cHelper.LogOut();
			App.Current.MainPage = new NavigationPage(new SignInPage());
		}

		void OnRetryLoginClicked (object sender, EventArgs e) {
			App.Current.MainPage = new NavigationPage (new SignInPage ());
		}
	}
}
