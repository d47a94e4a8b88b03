// Stand-in for the outside feedback service: its popup has an editor and a Send button; sent feedback
// is appended as a line to feedback.log in the phone's storage, and the popup closes.
using System;
using System.IO;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Feedback
{
    public class FeedbackPopup : PopupPage
    {
        private readonly Editor _editor = new Editor { Placeholder = "Feedback" };

        public FeedbackPopup()
        {
            var send = new Button { Text = "Send" };
            send.Clicked += async (sender, e) =>
            {
                Send(_editor.Text);
                await PopupNavigation.RemovePageAsync(this);
            };
            Content = new StackLayout { Children = { new Label { Text = "Feedback" }, _editor, send } };
        }

        public static void Send(string text)
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Dinghy");
            Directory.CreateDirectory(folder);
            File.AppendAllText(Path.Combine(folder, "feedback.log"),
                $"{DateTime.UtcNow:O}\t{(text ?? "").Replace('\n', ' ')}\n");
        }

        public static void Open()
        {
            PopupNavigation.PushAsync(new FeedbackPopup());
        }
    }
}
