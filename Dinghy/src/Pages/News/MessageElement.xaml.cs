/*
 * Shows one message as a Xamarin.Forms stack layout: the constructor stores heading, date and
 * text, then loads the compiled XAML and binds it to itself.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dinghy.Pages.News
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageElement : StackLayout
    {
        public string Heading { get; set; }
        public string TimePublished { get; set; }
        public string MessageContent { get; set; }
        
        public MessageElement (string heading, DateTime timePublished, string messageContent)
        {
            Heading = heading;
            // Custom yy-MM-dd format with dashes swapped for dots gives a two-digit year.month.day
            // string.
            TimePublished = timePublished.ToString("yy-MM-dd").Replace("-", ".");
            MessageContent = messageContent;

            InitializeComponent();
            BindingContext = this;
        }
    }
}
