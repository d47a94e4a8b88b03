/*
 * Shows a welcome carousel whose start handler replaces the app's root page with a navigation page
 * hosting the user verification page.
 */
using System;

using Xamarin.Forms;

namespace Dinghy.Pages.WelcomePages
{
#pragma warning disable RECS0122 // Initializing field with default value is redundant
    public partial class Carousel : CarouselPage
    {
        App _app = null;
#pragma warning restore RECS0122 // Initializing field with default value is redundant

        public Carousel(App app)
        {
            NavigationPage.SetHasNavigationBar(this, false);
            _app = app;
            InitializeComponent();
        }

        void OnStartClicked(object sender, EventArgs e)
        {
            // Assigning MainPage replaces the whole root, so the carousel is dropped rather than
            // pushed onto a back stack.
            _app.MainPage = new NavigationPage(new UserVerificationPage())
            {
                BarBackgroundColor = Color.Transparent,
                BarTextColor = Color.White,
                Title = Resx.AppResources.Login
            };
        }
    }
}
