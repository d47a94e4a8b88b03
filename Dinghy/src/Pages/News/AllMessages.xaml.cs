/*
 * Sets up a compiled-XAML page that binds to itself, hides the navigation bar, takes a localized
 * title, and passes that title to Track_App_Page each time it appears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using static Dinghy.GASCall;
using Dinghy.Resx;

namespace Dinghy.Pages.News
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AllMessages : BaseContentPage, INotifyPropertyChanged
    {
        public AllMessages()
        {
            // Initialization code
            InitializeComponent();
            // Binding to the page itself lets the XAML bind straight to this page's own
            // properties.
            this.BindingContext = this;
            NavigationPage.SetHasNavigationBar(this, false);
            this.Title = AppResources.MessagesFromQUAMEDOR;
        }

        protected override void OnAppearing()
        {
            // The title is set in the constructor, so the localized string is what gets reported
            // here.
            Track_App_Page(this.Title);
        }
    }
}
