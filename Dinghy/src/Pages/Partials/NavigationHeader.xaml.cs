/*
 * Shows a header whose text is looked up from the app's resource strings, binds its own text and
 * arrow properties to the layout, and pops the current page when going back.
 */
using System;
using Dinghy.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dinghy.Pages.Partials { 
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class NavigationHeader : Grid {
		private	string _navigationText;
		private	string _visibleArrow;
		public string VisibleArrow {
			get { return _visibleArrow; }
			set {
				_visibleArrow = value;
				OnPropertyChanged ("VisibleArrow");
			}
		}
		public string NavigationText {
			get { return _navigationText; }
			set {
				_navigationText = value;
				OnPropertyChanged ("NavigationText");
			}
		}
		public NavigationHeader (string enabledArrow, string resourceKey) {
			// Only a missing resource falls back to the upper-cased key, so "settings" with no
			// entry shows "SETTINGS", while found text keeps its own case.
			NavigationText = AppResources.ResourceManager.GetString(resourceKey) ?? resourceKey.ToUpper();
			VisibleArrow = enabledArrow;
			InitializeComponent ();
			BindingContext = this;
		}

		public NavigationHeader (string enabledArrow, string resourceKey, string isUpper) {
			NavigationText = AppResources.ResourceManager.GetString(resourceKey) ?? resourceKey;
			// Only the exact string "True" upper-cases the text, whether it came from the resource
			// or the key.
			if(isUpper == "True") {
				NavigationText = NavigationText.ToUpper();
			}
			VisibleArrow = enabledArrow;
			InitializeComponent ();
			// The layout's bindings read NavigationText and VisibleArrow from this control itself.
			BindingContext = this;
		}

		async void NavigateBack (object sender, EventArgs e) {
			await Navigation.PopAsync ();
		}
	}
}
