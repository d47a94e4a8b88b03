/*
 * Fetches messages through DockProvider and shows them as a single-column grid added to the
 * Messages layout. The constructor starts the fetch, CreateGrid makes one Auto-height row per
 * message, and AddElementsToView wraps each message in a MessageElement, places it in its row and
 * then attaches the finished grid.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Dinghy.Common;
using Dinghy.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dinghy.Pages.News
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageGrid : ContentView
	{
        private readonly DockProvider _dock;

        public MessageGrid()
        {
            _dock = new DockProvider();

            InitializeComponent ();

		    BindingContext = this;

		    // GetMessages is async void, so the constructor returns before the messages arrive and
		    // the grid appears later, once the await completes.
		    GetMessages();
        }

        public async void GetMessages()
        {
            List<Message> messages;
            try
            {
                messages = (await _dock.GetMessages()).Items;
            }
            catch (HttpRequestException)
            {
                // With no connection the view stays empty.
                return;
            }
            // The row count must equal the message count, because AddElementsToView puts message i
            // in row i.
            Grid grid = CreateGrid(messages.Count);
            AddElementsToView(messages, grid);
        }

        private void AddElementsToView(List<Message> messages, Grid grid)
        {
            int i = 0;

            foreach (var message in messages)
            {
                MessageElement item = new MessageElement(message.Header, message.TimePublished, message.Content);

                StackLayout itemLayout = new StackLayout { VerticalOptions = LayoutOptions.Center, Children = {item} };

                // Arguments are column 0, then row i.
                grid.Children.Add(itemLayout, 0, i);

                i++;
            }

            // The grid is attached only after it is filled, and each call appends a further grid
            // rather than replacing an earlier one.
            this.Messages.Children.Add(grid);
        }

        private Grid CreateGrid(int length)
        {
            Grid grid = new Grid();

            for (int i = 0; i < length; i++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }

            grid.ColumnDefinitions.Add(new ColumnDefinition());

            return grid;
        }
    }
}
