/*
 * Fetches news items through DockProvider and shows them in a two-column grid added to the News
 * layout. It follows the same path as the message grid: the constructor starts the fetch,
 * CreateGrid sizes the rows, and AddElementsToView fills them left to right before attaching the
 * grid. Each item is wrapped in a NewsElement built from its header, image, time, content and
 * link.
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
    public partial class NewsGrid : ContentView
    {
        private readonly DockProvider _dock;

        public NewsGrid()
        {
            _dock = new DockProvider();

            InitializeComponent();

            BindingContext = this;

            // GetNews is async void, so the grid appears only after the constructor has returned
            // and the request has finished.
            GetNews();
        }

        public async void GetNews()
        {
            List<NewsObject> news;
            try
            {
                news = (await _dock.GetNews()).Items;
            }
            catch (HttpRequestException)
            {
                // With no connection the view stays empty.
                return;
            }
            // CreateGrid rounds the row count up, so an odd last item still has a row.
            Grid grid = CreateGrid(news.Count);
            AddElementsToView(news, grid);
        }

        private void AddElementsToView(List<NewsObject> news, Grid grid)
        {
            int i = 0;

            foreach (var item in news)
            {
                StackLayout stackLayout = new StackLayout {VerticalOptions = LayoutOptions.Center};
                stackLayout.Children.Add(new NewsElement(item.Header, item.Img, item.TimePublished, item.Content, item.WebSiteLink));

                // Items fill each row left to right before moving down. For example, index 4 goes
                // to row 2, column 0, and index 5 goes to row 2, column 1.
                int row = i / 2;
                int column = i % 2;

                // Grid.Children.Add takes the column before the row.
                grid.Children.Add(stackLayout, column, row);

                i++;
            }

            // Each call appends another grid to News rather than replacing the existing one.
            this.News.Children.Add(grid);
        }

        private Grid CreateGrid(int length)
        {
            Grid grid = new Grid();

            // One Auto row per pair of items, the last one perhaps half full. For example, 4 or 3
            // items give 2 rows.
            for (int i = 0; i < (length + 1) / 2; i++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }
            
            // A ColumnDefinition with no width set defaults to star sizing, so these two columns
            // share the width equally.
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());

            return grid;
        }
    }
}
