/*
 * Loads yearly cost data for the current and previous year the first time the view becomes
 * visible, then draws a column chart of the most recent months. OnPropertyChanged watches for the
 * IsVisible notification, awaits the parameterless GetHistoryData to fetch both years, then checks
 * the DataStatus flags and either sets an error message or calls CreateChart. CreateChart picks up
 * to five months through the GetHistoryData(int) overload and fills an OxyPlot series and category
 * axis. It also adds a value axis whose maximum is rounded up to a multiple of a power of ten. The
 * properties raise change notifications for XAML bindings, and a right swipe asks each
 * OverviewPage in the main tabs to switch to "Areas".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Dinghy.Common;
using Dinghy.Common.Swipeable;
using Dinghy.Events;
using Dinghy.Helpers;
using Dinghy.Interfaces;
using Dinghy.Models;
using Dinghy.Models.Enums;
using Dinghy.Pages.Partials;
using Dinghy.Pages.Specified;
using Dinghy.Resx;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dinghy.Pages.Overview
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyHistory : ContentView, ISwipeEventReceiver
    {
        private DockProvider _dockProvider;

        /// <summary>
        /// Both flags start true, so the view begins in its loading and error state until the data
        /// check in OnPropertyChanged clears them.
        /// </summary>
        private bool _isRequesting = true;
        private bool _isError = true;
        private SwipeablePlotModel _model;
        private int _plotViewHeight;
        private bool _drawn;
        private string _errorMessage;
        /// <summary>
        /// Starts with an empty dictionary, so reading Consumption before the fetch replaces this
        /// object finds an empty collection rather than null.
        /// </summary>
        private BaseConsumption _currentYearCost = new BaseConsumption
        {
            Consumption = new Dictionary<DateTime, double>()
        };

        private BaseConsumption _previousYearCost = new BaseConsumption
        {
            Consumption = new Dictionary<DateTime, double>()
        };

        public MyHistory()
        {
            // Bindings declared in the XAML resolve against this view's own properties.
            BindingContext = this;
            InitializeApi();
            InitializeComponent();
        }

        private void InitializeApi()
        {
            _dockProvider = new DockProvider();
        }

        public SwipeablePlotModel Model
        {
            get => _model;
            set
            {
                _model = value;
                OnPropertyChanged();
            }
        }

        public int PlotViewHeight
        {
            get => _plotViewHeight;
            set
            {
                _plotViewHeight = value;
                OnPropertyChanged();
            }
        }

        public bool IsRequesting
        {
            get => _isRequesting;
            set
            {
                _isRequesting = value;
                OnPropertyChanged();
            }
        }

        public bool IsError
        {
            get => _isError;
            set
            {
                _isError = value;
                OnPropertyChanged();
            }
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                // Assigning a message also raises IsError, so any set of ErrorMessage switches the
                // view into its error state.
                IsError = true;
                _errorMessage = value;
                OnPropertyChanged();
            }
        }

        public BaseConsumption CurrentYearCost
        {
            get => _currentYearCost;
            set
            {
                _currentYearCost = value;
                OnPropertyChanged();
            }
        }

        public BaseConsumption PreviousYearCost
        {
            get => _previousYearCost;
            set
            {
                _previousYearCost = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The two requests run one after the other, and each response's status code is stored in
        /// DataStatus. Both property assignments happen only after both calls have returned, and
        /// OnPropertyChanged reads those statuses afterwards.
        /// </summary>
        private async Task GetHistoryData()
        {
            var currentYear = DateTimeHelper.CurrentYear;
            var previousYear = DateTimeHelper.PreviousYear;
            IsRequesting = true;
            var responseCurrentYearCost =
                await _dockProvider.GetYearlyConsumption(MarketUserProvider.Customer.HouseholdId, "cost", currentYear.Year, true);
            DataStatus.ConsumptionDataStatusCurrentYear = responseCurrentYearCost.StatusCode;

            var responsePreviousYearCost =
                await _dockProvider.GetYearlyConsumption(MarketUserProvider.Customer.HouseholdId, "cost", previousYear.Year, true);
            DataStatus.ConsumptionDataStatusPreviousYear = responsePreviousYearCost.StatusCode;

            CurrentYearCost = responseCurrentYearCost.Data;
            PreviousYearCost = responsePreviousYearCost.Data;
        }

        private void CreateChart()
        {
            // Replaces any earlier model; the Model setter notifies the bound plot view of the new
            // instance.
            Model = OxyPlotHelpers.CreateModel(this);
            Model.IsLegendVisible = false;

            var columnSeries = CreateColumnSeries();

            var categoryAxis = OxyPlotHelpers.CreateCategoryAxis();
            categoryAxis.IsPanEnabled = false;
            var numberOfMonthsToShow = 5;
            // This calls the int overload, not the async fetch of the same name.
            var data = GetHistoryData(numberOfMonthsToShow);
            // A category index of -1 places each column by its position in the series, which lines
            // up with the labels added in the same order below.
            columnSeries.Items.AddRange(data.Select(consumption => new ColumnItem(consumption.Value, -1)));
            categoryAxis.Labels.AddRange(data.Select(consumption =>
                    CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(consumption.Key.Month).ToUpper()));

            Model.Series.Add(columnSeries);
            Model.Axes.Add(categoryAxis);
            Model.Axes.Add(getValueAxis(data));
            // Loading is cleared just before InvalidatePlot(true), which makes OxyPlot recompute
            // from the newly added series and axes.
            IsRequesting = false;
            Model.InvalidatePlot(true);
        }

        private LinearAxis getValueAxis(IEnumerable<KeyValuePair<DateTime, double>> data)
        {
            LinearAxis valueAxis = OxyPlotHelpers.CreateLinearAxis();

            var maxConsumption = 0.0;
            try
            {
                // Max throws on an empty sequence; the empty catch then leaves the maximum at 0.
                maxConsumption = data.Max(cost => cost.Value);
            }
            catch
            {
                // ignored
            }

            valueAxis.Minimum = valueAxis.AbsoluteMinimum = 0;
            // The step is 10 to the power (integer digits − 1). For example, a max of 347.5
            // truncates to 347, which has 3 digits, giving a step of 100, and Ceiling(3.475) × 100
            // yields an axis maximum of 400. With no data, the max is 0, the step is 1 and the
            // maximum is 0.
            var length = ((int) maxConsumption).ToString().Length;
            var maxIntervalString = "1" + string.Join("", Enumerable.Repeat("0", length - 1));

            int.TryParse(maxIntervalString, out var maxIntervalInt);

            var maxValue = (int) Math.Ceiling(maxConsumption / maxIntervalInt) * maxIntervalInt;
            valueAxis.Maximum = valueAxis.AbsoluteMaximum = maxValue;

            valueAxis.MajorStep = OxyPlotHelpers.CreateStepValue(maxValue);

            return valueAxis;
        }

        /// <summary>
        /// Takes the latest months of the current year and, only when it has fewer than
        /// numberOfMonthsToShow entries, prepends the last months of the previous year. For
        /// example, with the current month at 3, three current entries, twelve previous entries and
        /// N = 5, monthsToGet is 5. The previous-year filter keeps months &gt; 12 − 2 = 10 (Nov,
        /// Dec), and the current filter keeps months &gt; −2 (Jan–Mar), giving five columns in
        /// chronological order.
        /// </summary>
        private IEnumerable<KeyValuePair<DateTime, double>> GetHistoryData(int numberOfMonthsToShow)
        {
            // The cutoff uses the UTC month, not local time.
            var currentMonth = DateTime.UtcNow.Month;
            var showPreviousYear = false;
            var currentYearItems = CurrentYearCost.Consumption.Count;
            var previousYearItems = 0;
            if (currentYearItems < numberOfMonthsToShow && PreviousYearCost.Consumption != null)
            {
                previousYearItems = PreviousYearCost.Consumption.Count;
                if (previousYearItems > 0)
                {
                    showPreviousYear = true;
                }
            }

            var monthsToGet = Math.Min(currentYearItems + previousYearItems, numberOfMonthsToShow);
            var monthDates = new List<KeyValuePair<DateTime, double>>();
            if (showPreviousYear)
            {
                monthDates.AddRange(PreviousYearCost.Consumption
                    .Where(date => date.Key.Month > 12 - (monthsToGet - currentYearItems)).OrderBy(
                        date => date
                            .Key.Month)); //filter on selected amount of consumptions in relation to the amount in the current year
            }

            // When the current year already has enough entries, e.g. month 8 with eight entries,
            // this keeps months > 3, i.e. April through August.
            monthDates.AddRange(CurrentYearCost.Consumption
                .Where(date => date.Key.Month > currentMonth - monthsToGet)
                .OrderBy(date => date.Key.Month));

            return monthDates;
        }

        /// <summary>
        /// Only the first IsVisible notification does any work. It fetches both years and, on
        /// success, draws the chart. If only the previous year failed, the chart is still drawn
        /// from the current year alone. If the current year failed, an error message is shown and
        /// the chart is skipped.
        /// </summary>
        protected override async void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == "IsVisible" && _drawn == false)
            {
                // The flag is set before awaiting, so an IsVisible change raised during the fetch
                // cannot start a second load.
                _drawn = true;
                await GetHistoryData();

                if (DataStatus.ConsumptionCurrentYear && DataStatus.ConsumptionPreviousYear)
                {
                    IsError = false;
                }
                else
                {
                    IsRequesting = false;
                    if (DataStatus.ConsumptionCurrentYear == false && DataStatus.ConsumptionPreviousYear == false)
                    {
                        // Each failed status's hash code is prefixed to the localized error text.
                        ErrorMessage = DataStatus.ConsumptionDataStatusCurrentYear.GetHashCode() + ", " +
                                       DataStatus.ConsumptionDataStatusPreviousYear.GetHashCode() + ": " +
                                       AppResources.ConsumptionErrorCurrentAndPreviousYear;
                        return;
                    }
                    else if (DataStatus.ConsumptionCurrentYear == false)
                    {
                        ErrorMessage = DataStatus.ConsumptionDataStatusCurrentYear.GetHashCode() + ": " +
                                       AppResources.ConsumptionErrorCurrentYear;
                        return;
                    }
                    else if (DataStatus.ConsumptionPreviousYear == false)
                    {
                        IsError = false;
                    }
                }

                CreateChart();
            }
        }

        /// <summary>
        /// White, unstroked columns of fixed width 40.
        /// </summary>
        private static ColumnSeries CreateColumnSeries()
        {
            return new ColumnSeries
            {
                StrokeColor = OxyColors.Transparent,
                StrokeThickness = 0,
                FillColor = OxyColors.White,
                ColumnWidth = 40
            };
        }

        private async void OnWatchSpecifiedHistoryClicked(object sender, EventArgs e)
        {
            // Opens the detailed history page on top of the current navigation stack.
            await Navigation.PushAsync(new SpecifiedPage());
        }

        /// <summary>
        /// Only a right swipe is handled. It casts the main page to AppNavigationPage and each tab
        /// to NavigationPage, then tells any OverviewPage on top of a tab to change to the "Areas"
        /// tab.
        /// </summary>
        public void HandleSwipeEvent(SwipeAction swipeAction)
        {
            if (swipeAction.Equals(SwipeAction.RIGHT))
            {
                foreach (var page in ((AppNavigationPage) Application.Current.MainPage).Children)
                {
                    var currentPage = ((NavigationPage) page).CurrentPage;
                    if (currentPage is OverviewPage)
                    {
                        ((OverviewPage) currentPage).TabChangedEvent(new object(), new StringEvent("Areas"));
                    }
                }
            }
        }
    }
}
