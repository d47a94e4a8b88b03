/*
 * Shows a single news item: the constructor keeps the NewsElement and binds the page to itself, so
 * the view reads header, image and text through pass-through properties, and ReadMore opens the
 * item's web link.
 */
using System;
using Dinghy;
using Dinghy.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dinghy.Pages.News
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsPage : BaseContentPage
    {
        private NewsElement _newsElement;

        public NewsPage(NewsElement news)
        {
            _newsElement = news;
            InitializeComponent();
            // Binding to the page itself makes the XAML resolve these properties.
            BindingContext = this;

            NavigationPage.SetHasNavigationBar(this, false);
        }

        public String Header
        {
            get { return _newsElement.Header; }
        }
        public String ImgSource
        {
            get { return _newsElement.Img; }
        }
        public String NewsContent
        {
            get { return _newsElement.Content; }
        }

        void ReadMore(object sender, EventArgs e)
        {
            // The Uri constructor throws if WebSiteLink is null or not an absolute URI.
            Device.OpenUri(new Uri(_newsElement.WebSiteLink));
        }

    }
}
