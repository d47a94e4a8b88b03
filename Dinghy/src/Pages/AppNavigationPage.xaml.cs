/*
 * Builds a bottom-tab container page whose title follows the selected tab, with per-platform bar
 * styling and the outer navigation bar hidden.
 */
using BottomBar.XamarinForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dinghy.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppNavigationPage : BottomBarPage
    {
        public AppNavigationPage()
        {
            InitializeComponent();
            // Comes after InitializeComponent so the tabs declared in XAML exist to copy a title
            // from.
            Title = CurrentPage.Title;
            if (Device.RuntimePlatform == "Android")
            {
                BarTextColor = Partials.DinghyColors.ChooserText;
                FixedMode = true;
            }

            if (Device.RuntimePlatform == "iOS")
            {
                BarBackgroundColor = Color.White;
            }

            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnCurrentPageChanged()
        {
            // Title becomes null when no tab is selected.
            Title = CurrentPage?.Title;
        }
    }
}
