/*
 * Code-behind for a page that lists the energy breakdown for a selected date over a week or month
 * range. Setting SelectedDate to a new value rebuilds the BreakdownList, and switching tabs
 * changes Range and the date before rebuilding again. Scrolling reports 25%, 50% and 75% depth
 * events to analytics once each per page instance.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Dinghy.Common;
using Dinghy.Enums;
using Dinghy.Events;
using Dinghy.Pages.Partials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dinghy.Pages.Breakdown
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BreakdownPage : BaseContentPage, INotifyPropertyChanged
    {
        public BreakDownRanges Range { set; get; }
        DateTime selectedDate;
        public DateTime SelectedDate
        {
            set
            {
                // Assigning the same date does nothing, so there is no notification and no
                // rebuild.
                if (selectedDate != value) {
                    selectedDate = value;
                    OnPropertyChanged();
                    UpdateBreakdownList(SelectedDate);
                }
            }
            get
            {
                return selectedDate;
            }
        }


        void UpdateBreakdownList(DateTime date) {
            // The old list is discarded and a new one is built for the current Range, so Range
            // must be set before the date.
            BreakdownListWrapper.Children.Clear();
            var breakdownList = new BreakdownList(date, Range);
            BreakdownListWrapper.Children.Add(breakdownList);
        }


        /// <summary>
        /// These flags are never reset, so tab switches do not resend depth events.
        /// </summary>
        private bool scrollTwentyFive;
        private bool scrollFifty;
        private bool scrollSeventyFive;
        /// <summary>
        /// Set once when the page is created and not refreshed afterwards.
        /// </summary>
        public DateTime MaxDate { set; get; } = DateTime.Now;

        public BreakdownPage()
        {
            InitializeComponent();
            BindingContext = this;

            NavigationPage.SetHasNavigationBar(this, false);
            GASCall.Track_App_Page(Title + " - Denne måneden");

            // Runs after InitializeComponent because the setter rebuilds the list inside
            // BreakdownListWrapper.
            SelectedDate = DateTimeHelper.CurrentMonth;

            BreakdownScrollView.Scrolled += (sender, e) =>
            {
                // The fraction is ScrollY over the scrollable distance: with content 2000 high and
                // a view 800 high, ScrollY 700 gives 700/1200 ≈ 0.58, firing the 25% and 50%
                // events together if not yet sent.
                if ((e.ScrollY / (BreakdownScrollView.ContentSize.Height - BreakdownScrollView.Height) > 0.25) && !scrollTwentyFive)
                {
                    scrollTwentyFive = true;
                    GASCall.Track_App_Event(GAEventCategory.Scroll, Title, "25%");
                }

                if ((e.ScrollY / (BreakdownScrollView.ContentSize.Height - BreakdownScrollView.Height) > 0.5) && !scrollFifty)
                {
                    scrollFifty = true;
                    GASCall.Track_App_Event(GAEventCategory.Scroll, Title, "50%");
                }

                if ((e.ScrollY / (BreakdownScrollView.ContentSize.Height - BreakdownScrollView.Height) > 0.75) && !scrollSeventyFive)
                {
                    scrollSeventyFive = true;
                    GASCall.Track_App_Event(GAEventCategory.Scroll, Title, "75%");
                }
            };
        }


        /// <summary>
        /// Triggers when changing between ThisWeek and ThisMonth Tabs.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TabChangedEvent(object sender, EventArgs e)
        {
            if (((StringEvent)e).String == "ThisWeek")
            {
                ChooseMonth.IsVisible = false;
                Range = BreakDownRanges.Week;
                SelectedDate = DateTimeHelper.CurrentDay;
                GASCall.Track_App_Page(Title + " - Denne uken");
            }
            else
            {
                ChooseMonth.IsVisible = true;
                Range = BreakDownRanges.Month;
                SelectedDate = DateTimeHelper.CurrentMonth;
                GASCall.Track_App_Page(Title + " - Denne måneden");
            }


            // Rebuilds even when SelectedDate did not change, because the setter only rebuilds on
            // a new date; when it did change, the list is built twice.
            UpdateBreakdownList(SelectedDate);
        }

        private async void ReadMoreClicked(object sender, EventArgs e)
        {
            var aboutEstimation = new AboutEstimation();
            NavigationPage.SetHasNavigationBar(aboutEstimation, false);
            await Navigation.PushAsync(aboutEstimation);
        }
    }
}
