/*
 * A page that switches between two panels, MyUsage and MyHistory, through tab buttons and left or
 * right swipes, and reports each shown view to GASCall.Track_App_Page. The constructor builds a
 * table of customer dimensions, starts a data update without waiting for it, and wires the swipes
 * to TabChangedEvent. OnAppearing and TabChangedEvent share _prevTitle, so a tab change is
 * reported only when the title actually changes. The dimensions are sent only with the first page
 * view.
 */
using System;
using System.Collections.Generic;
using Dinghy.Common;
using Dinghy.Events;
using Dinghy.Pages.Partials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Dinghy.Pages.Overview
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OverviewPage : BaseContentPage
    {
        /// <summary>
        /// Keys 1 to 4 come from the customer, keys 5 to 8 from the user profile; the table is
        /// passed to tracking only on the first OnAppearing.
        /// </summary>
        private Dictionary<uint, string> CustomDimensions;

        private bool _existing;
        private bool _dimensionsApplied;
        private string _prevTitle;
        public bool Loaded;

        private TabButtons _areasHistoryTabButtons;
        private Button _myusageButton;
        private Button _historyButton;

        public OverviewPage()
        {
            InitializeComponent();
            BindingContext = this;
            Title = Resx.AppResources.MyConsumption;
            NavigationPage.SetHasNavigationBar(this, false);
            CheckForUpdates();

            CustomDimensions = new Dictionary<uint, string>();
            CustomDimensions.Add(1, MarketUserProvider.Customer.MeterId);
            CustomDimensions.Add(2, MarketUserProvider.Customer.City);
            CustomDimensions.Add(3, MarketUserProvider.Customer.County);
            CustomDimensions.Add(4, MarketUserProvider.Customer.PostCode);
            // If reading the profile throws, entries added before the failure stay and the page
            // still builds; for example, if numberOfResidents throws, keys 1 to 6 remain.
            try
            {
                CustomDimensions.Add(5, DockProvider.UserProfile.houseType.ToString());
                CustomDimensions.Add(6, "100");
                CustomDimensions.Add(7, DockProvider.UserProfile.numberOfResidents.ToString());
                CustomDimensions.Add(8, DockProvider.UserProfile.heating.ToString());
            }
            catch { }

            _areasHistoryTabButtons = AreasHistoryButtons;
            // This needs TabButtons to hold at least two buttons: index 0 is the usage tab and
            // index 1 the history tab.
            _myusageButton = _areasHistoryTabButtons.Buttons[0];
            _historyButton = _areasHistoryTabButtons.Buttons[1];

            // A left swipe only moves from usage to history, and a right swipe only moves back, so
            // a second swipe in the same direction does nothing.
            SwipeableStackLayout.SwipedLeft += (sender, args) =>
            {
                if (MyUsage.IsVisible)
                {
                    TabChangedEvent(new object(), new StringEvent("History"));
                }
            };
            SwipeableStackLayout.SwipedRight += (sender, args) =>
            {
                if (MyHistory.IsVisible)
                {
                    TabChangedEvent(new object(), new StringEvent("Areas"));
                }
            };
        }

        /// <summary>
        /// Because this is async void, the constructor does not wait for the update, and any
        /// exception it raises is not caught here.
        /// </summary>
        private async void CheckForUpdates()
        {
            await new DataLoader().Update(false);
        }

        protected override void OnAppearing()
        {
            // Visibility is set only on the first appearance, so returning to the page keeps the
            // tab that was last shown.
            if (!_existing)
            {
                _existing = true;

                MyHistory.IsVisible = false;
                MyHistory.Opacity = 1;
                MyUsage.IsVisible = true;
            }

            var title = $"{Title} - {(MyHistory.IsVisible ? "Historikk" : "Områder")}";
            _prevTitle = title;
            // The first appearance sends the dimensions and returns early; later appearances send
            // the title alone, even if it is unchanged.
            if (!_dimensionsApplied)
            {
                GASCall.Track_App_Page(title, CustomDimensions);
                _dimensionsApplied = true;
                return;
            }

            GASCall.Track_App_Page(title);
        }

        public void TabChangedEvent(object sender, EventArgs e)
        {
            // The cast fails if e is not a StringEvent. Any unknown string falls back to the usage
            // tab, the same as "Areas".
            var data = ((StringEvent)e).String;
            switch (data)
            {
                case "Areas":
                    MyHistory.IsVisible = false;
                    MyUsage.IsVisible = true;
                    _areasHistoryTabButtons.ActiveButton = _myusageButton;
                    break;
                case "History":
                    MyHistory.IsVisible = true;
                    MyUsage.IsVisible = false;
                    _areasHistoryTabButtons.ActiveButton = _historyButton;
                    break;
                default:
                    MyHistory.IsVisible = false;
                    MyUsage.IsVisible = true;
                    _areasHistoryTabButtons.ActiveButton = _myusageButton;
                    break;
            }

            var title = $"{Title} - {(MyHistory.IsVisible ? "Historikk" : "Områder")}";
            // This skips tracking when the tab did not change, for example when the already active
            // tab is selected again.
            if (title == _prevTitle) return;

            GASCall.Track_App_Page(title);
            _prevTitle = title;
        }

        /// <summary>
        /// Only the first character is uppercased and the rest is kept. A one-character string is
        /// uppercased whole, and an empty string comes back empty.
        /// </summary>
        public string FirstLetterToUpper(string str)
        {
            if (str == null)
                return null;

            if (str.Length > 1)
                return char.ToUpper(str[0]) + str.Substring(1);

            return str.ToUpper();
        }
    }
}
