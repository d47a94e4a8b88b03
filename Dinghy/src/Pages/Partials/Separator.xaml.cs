/*
 * Code-behind for a XAML-compiled view. Its constructor only loads the layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dinghy.Pages.Partials { 
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class Separator : ContentView {
		
		public Separator () {
			InitializeComponent ();
		}
	}
}
