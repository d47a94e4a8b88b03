/*
 * Shows how a household's consumption compares with others and records how the user interacts with
 * the page. The constructor builds the data provider and modal, loads the XAML, binds the page to
 * itself, marks it initialized and then starts CreateComparison, which fetches comparison data and
 * hands it to SelectTextToWrite. That method turns the parsed percentile into one of five rating
 * strings and a formatted text; assigning WhatSmile then calls SelectSmileFace to show one face,
 * move the arrow and pick an icon. Every public property raises a change notification so the
 * bindings refresh, and scroll, tap and page-view events are sent through GASCall.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dinghy.Common;
using Dinghy.Converters;
using Dinghy.Models;
using Dinghy.Pages.Partials;
using Dinghy.Resx;
using OxyPlot;
using OxyPlot.Xamarin.Forms;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Math = System.Math;

namespace Dinghy.Pages.Comparison
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ComparisonPage : BaseContentPage
    {
        private string _showWhy;
        private string _youUsedPercent;
        private string _whatSmile;
        private string _whatSmileyIcon;
        private string _month;
        private double _averageConsumption;
        /// <summary>
        /// Index 0 to 4 set by SelectSmileFace; it starts at 1 and stays there when the rating
        /// string matches no case.
        /// </summary>
        private int _arrowBox = 1;
        private string _youUsedLessText;
        private bool _isLoading = true;
        /// <summary>
        /// Set only at the end of the constructor, after InitializeComponent, so WhatSmile changes
        /// made before then never touch the named face elements.
        /// </summary>
        private readonly bool _initialized;
        private readonly DockProvider _dock;
        private readonly Modal _modal;
        /// <summary>
        /// Each scroll flag makes its depth event fire at most once per page instance.
        /// </summary>
        private bool scrollTwentyFive = false;
        private bool scrollFifty = false;
        private bool scrollSeventyFive = false;
        private bool isError = false;
        private string _errorMessage;

        //setters and getters
        public bool IsError
        {
            get { return isError; }
            set
            {
                // Notifies only on a real change, so repeated true assignments from the
                // ErrorMessage setter raise no extra IsError event.
                if (value != isError)
                {
                    isError = value;
                    OnPropertyChanged(nameof(IsError));
                }
            }
        }
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                // Any assignment, even null, marks the page as in error; nothing in this class
                // sets it back to false.
                this.IsError = true;
                _errorMessage = value;
                OnPropertyChanged(nameof(ErrorMessage));
            }
        }

        public int ArrowBox
        {
            get => _arrowBox;
            set
            {
                _arrowBox = value;
                OnPropertyChanged(nameof(ArrowBox));
            }
        }

        public double AverageConsumption
        {
            get => _averageConsumption;
            set
            {
                _averageConsumption = value;
                OnPropertyChanged(nameof(AverageConsumption));
            }
        }

        public string Month
        {
            get => _month;
            set
            {
                _month = value;
                OnPropertyChanged(nameof(Month));
            }
        }

        public string WhatSmile
        {
            get => _whatSmile;
            set
            {
                _whatSmile = value;
                // Once the page is built, each assignment also updates the face, arrow and icon.
                if (_initialized)
                {
                    SelectSmileFace(_whatSmile);
                }
                OnPropertyChanged(nameof(WhatSmile));
            }
        }

        public string WhatSmileyIcon
        {
            get => _whatSmileyIcon;
            set
            {
                _whatSmileyIcon = value;
                OnPropertyChanged(nameof(WhatSmileyIcon));
            }
        }

        public string YouUsedPercent
        {
            get => _youUsedPercent;
            set
            {
                _youUsedPercent = value;
                OnPropertyChanged(nameof(YouUsedPercent));
            }
        }

        public string YouUsedLessText
        {
            get => _youUsedLessText;
            set
            {
                _youUsedLessText = value;
                OnPropertyChanged(nameof(YouUsedLessText));
            }
        }

        public string ShowWhy
        {
            get => _showWhy;
            set
            {
                _showWhy = value;
                OnPropertyChanged(nameof(ShowWhy));
            }
        }

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        public ComparisonPage()
        {
            this._dock = new DockProvider();

            // Month name in the app's locale for the current UTC month, upper-cased for display.
            Month = App.LocaleConverter.DateTimeFormat.GetMonthName(DateTime.UtcNow.Month).ToUpper();
            // ShowWhy is a string flag that ShowWhySmile toggles between "True" and "False".
            ShowWhy = "False";
            NavigationPage.SetHasNavigationBar(this, false);

            _modal = new Modal();

            InitializeComponent();

            // The page is its own binding source, so every setter's OnPropertyChanged call drives
            // the XAML.
            BindingContext = this;
            _initialized = true;

            // Runs after _initialized is set, so the WhatSmile it assigns reaches SelectSmileFace;
            // being async void, it hands control back to the constructor at its first pending
            // await.
            CreateComparison();

            // GA
            ComparisonScrollView.Scrolled += (sender, e) =>
            {
                // Ratio of the scroll offset to the scrollable distance: content 2000 high in a
                // 1000 high view with ScrollY 300 gives 0.3, which passes only the 25% check.
                if ((e.ScrollY / (ComparisonScrollView.ContentSize.Height - ComparisonScrollView.Height)) > 0.25 && !scrollTwentyFive)
                {
                    scrollTwentyFive = true;
                    GASCall.Track_App_Event(GAEventCategory.Scroll, this.Title, "25%");
                }

                if ((e.ScrollY / (ComparisonScrollView.ContentSize.Height - ComparisonScrollView.Height)) > 0.50 && !scrollFifty)
                {
                    scrollFifty = true;
                    GASCall.Track_App_Event(GAEventCategory.Scroll, this.Title, "50%");
                }

                if ((e.ScrollY / (ComparisonScrollView.ContentSize.Height - ComparisonScrollView.Height)) > 0.75 && !scrollSeventyFive)
                {
                    scrollSeventyFive = true;
                    GASCall.Track_App_Event(GAEventCategory.Scroll, this.Title, "75%");
                }
            };
        }

        private async void CreateComparison()
        {
            IsLoading = true;
            Response<ComparisonObject> comparisonResponse = await _dock.GetComparison(MarketUserProvider.Customer.HouseholdId, true);
            // Without data the page shows the error text and stops loading, leaving
            // AverageConsumption and the rating unset.
            if(comparisonResponse.Data == null)
            {
                ErrorMessage = "No comparison data available";
                IsLoading = false;
                return;
            }

            AverageConsumption = comparisonResponse.Data.AverageConsumption;
            SelectTextToWrite(comparisonResponse.Data);
            IsLoading = false;
        }

        private void SelectSmileFace(string whatSmile)
        {
            // Each known rating shows its matching face element, sets the arrow index 0 to 4 and
            // chooses the small icon.
            switch (whatSmile)
            {
                case "sur":
                    AngryFace.Opacity = 1;
                    ArrowBox = 0;
                    WhatSmileyIcon = "icn_smiley_5.png";
                    break;
                case "litt":
                    SomeAngryFace.Opacity = 1;
                    ArrowBox = 1;
                    WhatSmileyIcon = "icn_smiley_4.png";
                    break;
                case "like":
                    IndifferentFace.Opacity = 1;
                    ArrowBox = 2;
                    WhatSmileyIcon = "icn_smiley_3.png";
                    break;
                case "glad":
                    SomeSmileFace.Opacity = 1;
                    ArrowBox = 3;
                    WhatSmileyIcon = "icn_smiley_2.png";
                    break;
                case "veldig":
                    SmileFace.Opacity = 1;
                    ArrowBox = 4;
                    WhatSmileyIcon = "icn_smiley_1.png";
                    break;
                // Unknown ratings get the middle icon but no face is shown and ArrowBox is left
                // unchanged.
                default:
                    WhatSmileyIcon = "icn_smiley_3.png";
                    break;
            }
        }

        private void SelectTextToWrite(ComparisonObject comparison)
        {
            var percentileFrom = 0;
            var percentileTo = 0;

            // Both percentiles drop their first two characters before parsing, and strings shorter
            // than two characters make Substring throw. If From fails to parse it stays 0 and To
            // is never parsed, so the lowest band is chosen with 0 in its text.
            if (int.TryParse(comparison.PercentileFrom.Substring(2), out percentileFrom))
            {
                int.TryParse(comparison.PercentileTo.Substring(2), out percentileTo);
            }

            // Both averages are multiplied by 7, divided by 1000 and rounded to a whole number, so
            // 12000 becomes 84.
            var weeklyKwh = Math.Round(((comparison.AverageConsumption * 7) / 1000));
            var weeklyKwhAllOthers = Math.Round(((comparison.AverageConsumptionAllOthers * 7) / 1000));
            // Bands are tested from high to low on percentileFrom: 80 and up, 60 to 79, 40 to 59,
            // 20 to 39 and below 20. For example, 65 picks "litt" and puts 100 - 65 = 35 into the
            // text.
            if (percentileFrom >= 80)
            {
                WhatSmile = "sur";
                YouUsedLessText = string.Format(AppResources.ConsumptionAngryText, (100 - percentileFrom).ToString(), weeklyKwh, weeklyKwhAllOthers);
            }
            else if (percentileFrom >= 60)
            {
                WhatSmile = "litt";
                YouUsedLessText = string.Format(AppResources.ConsumptionLittleAngryText, (100 - percentileFrom).ToString(), weeklyKwh, weeklyKwhAllOthers);
            }
            else if (percentileFrom >= 40)
            {
                WhatSmile = "like";
                // The middle band's text takes only the two weekly figures, with no percentage.
                YouUsedLessText = string.Format(AppResources.ConsumptionAverageText, weeklyKwh, weeklyKwhAllOthers);
            }
            else if (percentileFrom >= 20)
            {
                WhatSmile = "glad";
                // The two lower bands show percentileTo directly instead of 100 minus
                // percentileFrom.
                YouUsedLessText = string.Format(AppResources.ConsumptionHappyText, percentileTo.ToString(), weeklyKwh, weeklyKwhAllOthers);
            }
            else
            {
                WhatSmile = "veldig";
                YouUsedLessText = string.Format(AppResources.ConsumptionVeryHappyText, percentileTo.ToString(), weeklyKwh, weeklyKwhAllOthers);
            }
        }

        private async System.Threading.Tasks.Task CreateBreakdownComparison()
        {
            var breakdown = await _dock.GetBreakdownMonth(MarketUserProvider.Customer.HouseholdId, "cost", -1, -1, true);

            if (DataStatus.Breakdown)
            {
                // Categories come in descending PercentOfTotalUsage order, so the dictionary is
                // filled in that order; Add throws if two entries share a Category.
                var orderedBreakdown = breakdown.Data.Values.OrderByDescending(x => x.PercentOfTotalUsage);
                var graphBarValues = new Dictionary<string, List<int>>();
                double totalUsage = 0;
                double totalAverageUsageOthers = 0;


                foreach (var category in orderedBreakdown)
                {
                    // Each category maps to two rounded values: its own usage, and that usage plus
                    // 32412.
                    graphBarValues.Add(category.Category, new List<int> { (int)Math.Round(category.Usage), (int)Math.Round(category.Usage) + 32412 });
                    totalUsage += category.Usage;
                    totalAverageUsageOthers += category.Usage + 32412;
                }

                PopulateGraphs(graphBarValues);
            }
            ErrorMessage = DataStatus.BreakdownDataStatus.GetHashCode() + ": " + AppResources.NoAvailableBreakdownData;
        }

        private void PopulateGraphs(Dictionary<string, List<int>> breakdown)
        {
            // Finds the largest value over both entries of every pair; a pair whose two values are
            // equal is not considered.
            double maxValue = 0;
            foreach (var kvp in breakdown)
            {
                if (kvp.Value[0] > maxValue && kvp.Value[0] > kvp.Value[1])
                {
                    maxValue = kvp.Value[0];
                }
                else if(kvp.Value[1] > maxValue && kvp.Value[0] < kvp.Value[1])
                    maxValue = kvp.Value[1];
            }

            foreach (var kvp in breakdown)
            {
                // Each value is divided by that maximum to give a fraction. For pairs {100, 200}
                // and {300, 50} the maximum is 300, so 100 becomes about 0.33.
                var barValue = kvp.Value[0] / maxValue;
                var barAvgValue = kvp.Value[1] / maxValue;


            }
        }

        protected override void OnAppearing()
        {
            // Logs a page view under the page title every time the page appears.
            GASCall.Track_App_Page(this.Title);
        }

        //Toggle a text box to view explanation to the smiley-face
        private void ShowWhySmile(object sender, EventArgs e)
        {
            // Flips the string flag, then logs a different event depending on whether the
            // explanation is now shown or hidden.
            ShowWhy = (ShowWhy == "True") ? "False" : "True";

            if (ShowWhy == "True")
            {
                GASCall.Track_App_Event(GAEventCategory.ButtonPress, "Forklaring smiley", "Trykket utheving smiley");
            }
            if (ShowWhy == "False")
            {
                GASCall.Track_App_Event(GAEventCategory.ButtonPress, "Forklaring smiley", "Trykket bort utheving smiley");
            }
        }



        async void comparisonTapped(object sender, EventArgs e)
        {
            // The single Modal built in the constructor is reused; its header and description are
            // set again before every push.
            _modal.Header = AppResources.Comparison;
            _modal.Description = AppResources.ComparisonModalDescription;
            await Navigation.PushPopupAsync(_modal);
        }
    }
}
