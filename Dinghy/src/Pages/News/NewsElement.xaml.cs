/*
 * A tappable news card: the constructor copies its arguments into properties, loads the compiled
 * XAML and binds it to itself, and a tap pushes a NewsPage built from this card.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dinghy.Pages.News
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsElement : StackLayout
    {
        public string Header { get; set; }
        public string Img { get; set; }
        public string TimePublished { get; set; }
        public string Content { get; set; }
        public string WebSiteLink { get; set; }
        
        public NewsElement (string heading, string imgSource, DateTime timePublished, string newsContent, string webSiteLink)
        {
            Header = heading;
            Img = imgSource;
            // Uses the current culture's default date and time format, unlike the fixed dotted
            // date in MessageElement.
            TimePublished = timePublished.ToString();
            Content = newsContent;
            WebSiteLink = webSiteLink;

            InitializeComponent();
            BindingContext = this;
        }
        
        private async void NewsClicked(object sender, EventArgs e)
        {
            // Passes the whole card, so the new page reads the same stored strings.
            await Navigation.PushAsync(new NewsPage(this)); 
        }
    }
}
