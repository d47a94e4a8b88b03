/*
 * Shows a page whose only content is a running activity indicator, centered both ways and tinted
 * TransparentBlue, built in code without XAML markup.
 */
using Dinghy.Pages.Partials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dinghy.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class BusyPage : ContentPage
    {
        public BusyPage ()
        {

            // IsRunning is set at creation, so it spins once shown.
            var busyIndicator = new ActivityIndicator
            {
                IsRunning = true,
                Color = DinghyColors.TransparentBlue,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            this.Content = busyIndicator;
        }
    }
}
