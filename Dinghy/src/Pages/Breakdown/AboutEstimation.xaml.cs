/*
 * Compiled XAML page that builds its layout when constructed and reports its title to page
 * tracking whenever it appears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dinghy.Pages.Breakdown
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutEstimation : BaseContentPage
    {
        public AboutEstimation()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            GASCall.Track_App_Page(Title);
        }
    }
}
