namespace Dinghy.Pages.Partials { 
	[global::Xamarin.Forms.Xaml.XamlCompilationAttribute (global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class NavigationHeader : global::Xamarin.Forms.Grid {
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
			// A missing resource falls back to the key, uppercased; a found string keeps its case.
			// A null key throws.
			NavigationText = Dinghy.Resx.AppResources.ResourceManager.GetString(resourceKey) ?? resourceKey.ToUpper();
			VisibleArrow = enabledArrow;
			InitializeComponent ();
			// The XAML bindings read VisibleArrow and NavigationText from this header itself.
			BindingContext = this;
		}

		public NavigationHeader (string enabledArrow, string resourceKey, string isUpper) {
			NavigationText = Dinghy.Resx.AppResources.ResourceManager.GetString(resourceKey) ?? resourceKey;
			// Only the exact string "True" uppercases; "true" or null leaves the text as is.
			if(isUpper == "True") {
				NavigationText = NavigationText.ToUpper();
			}
			VisibleArrow = enabledArrow;
			InitializeComponent ();
			BindingContext = this;
		}

		async void NavigateBack (object sender, System.EventArgs e) {
			await Navigation.PopAsync ();
		}
	}
}
namespace Dinghy.Pages.Partials { 
	[global::Xamarin.Forms.Xaml.XamlCompilationAttribute (global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class Separator : global::Xamarin.Forms.ContentView {
		
		public Separator () {
			InitializeComponent ();
		}
	}
}
