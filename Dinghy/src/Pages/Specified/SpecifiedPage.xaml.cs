/*
 * Displays consumption for a chosen year, month or day as a graph against the period before it,
 * with cost and energy totals above it. Tab changes, picker selections, the constructor and a
 * background data update all end in RenderPage. RenderPage fetches the current and previous
 * Consumption, sets the totals and heading, then either shows an error from GraphErrorHelper or
 * rebuilds the PlotModel through a year, month or day GraphModel. ChosenPage, the picker
 * visibility flags and _renderCount are shared between these paths so that overlapping
 * asynchronous renders do not overwrite each other.
 */
using System;
using Dinghy.Common;
using Dinghy.Events;
using Dinghy.Helpers;
using Dinghy.Models;
using Dinghy.Resx;
using Dinghy.Models.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using System.Globalization;
using Dinghy.Pages.Partials;
using OxyPlot;
using System.Linq;

namespace Dinghy.Pages.Specified
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpecifiedPage : BaseContentPage
    {
        /// <summary>
        /// Selects which period RenderPage fetches and which GraphModel, error handler and heading
        /// format it uses.
        /// </summary>
        public enum SubPage
        {
            DAY,
            MONTH,
            YEAR
        }

        /// <summary>
        /// GenerateYears reads MinimumDate, so the constructor must set it before calling that
        /// method.
        /// </summary>
        public DateTime MinimumDate { get; set; }
        public DateTime MaximumDate { get; set; }

        private SubPage _chosenPage = SubPage.YEAR;
        public SubPage ChosenPage
        {
            get { return _chosenPage; }
            set
            {
                _chosenPage = value;
                OnPropertyChanged("ChosenPage");
            }
        }

        private string _usageUntilNowText;
        public string UsageUntilNowText
        {
            get { return _usageUntilNowText; }
            set
            {
                _usageUntilNowText = value;
                OnPropertyChanged("UsageUntilNowText");
            }
        }

        private double _usedMoney;
        public double UsedMoney
        {
            get { return _usedMoney; }
            set
            {
                _usedMoney = value;
                OnPropertyChanged("UsedMoney");
            }
        }

        private double _usedKwh;
        public double UsedKwh
        {
            get { return _usedKwh; }
            set
            {
                _usedKwh = value;
                OnPropertyChanged("UsedKwh");
            }
        }

        private bool _isRequesting;
        public bool IsRequesting
        {
            get { return _isRequesting; }
            set
            {
                _isRequesting = value;
                OnPropertyChanged("IsRequesting");
            }
        }

        private PlotModel _model;
        public PlotModel Model
        {
            get { return _model; }
            set
            {
                _model = value;
                OnPropertyChanged("Model");
            }
        }

        private readonly Modal _modal;
        private readonly DockProvider _dock;
        private Partials.TabButtons _tabButtons;
        private Button _dayButton;
        private Button _monthButton;
        private Button _yearButton;
        /// <summary>
        /// Counts RenderPage calls. Each call keeps its own number and compares it after its awaits
        /// to see whether a newer call has started.
        /// </summary>
        private int _renderCount;

        private string _errorMessage;
        /// <summary>
        /// A null value is ignored. A non-null value also sets IsError to true. Clearing an error
        /// goes through IsError alone, so the old message text stays stored.
        /// </summary>
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                if (value != null)
                {
                    IsError = true;
                    _errorMessage = value;
                    OnPropertyChanged("ErrorMessage");
                }
            }
        }
        private bool _isError;
        public bool IsError
        {
            get { return _isError; }
            set
            {
                _isError = value;
                OnPropertyChanged("IsError");
            }
        }

        private bool showYearPicker;
        /// <summary>
        /// Each of these setters returns early when the value is unchanged, so no change
        /// notification is raised for repeated assignments.
        /// </summary>
        public bool ShowYearPicker { get { return showYearPicker; } set { if (value == showYearPicker) return; showYearPicker = value; OnPropertyChanged(nameof(ShowYearPicker)); } }
        private bool showMonthPicker;
        public bool ShowMonthPicker { get { return showMonthPicker; } set { if (value == showMonthPicker) return; showMonthPicker = value; OnPropertyChanged(nameof(ShowMonthPicker)); } }
        private bool showDatePicker;
        public bool ShowDatePicker { get { return showDatePicker; } set { if (value == showDatePicker) return; showDatePicker = value; OnPropertyChanged(nameof(ShowDatePicker)); } }
        private IList<int> years;
        public IList<int> Years { get { return years; } set { if (value == years) return; years = value; OnPropertyChanged(nameof(Years)); } }

        public SpecifiedPage()
        {
            // The dates are set first because GenerateYears builds the year list from MinimumDate
            // down to the current year.
            MinimumDate = new DateTime(2013, 1, 1);
            MaximumDate = DateTime.Now;

            GenerateYears();
            ChosenPage = SubPage.YEAR;
            SetValue(NavigationPage.HasNavigationBarProperty, false);
            _modal = new Modal();
            _dock = new DockProvider();
            InitializeComponent();
            BindingContext = this;
            // RenderInitialGraph uses YearPicker, so it must run after InitializeComponent.
            // CheckForUpdates then starts a background update that may render again once it
            // finishes.
            RenderInitialGraph();
            CheckForUpdates();
            _tabButtons = TabButtons;
            // The tab buttons are taken by position: index 0 is day, 1 is month and 2 is year.
            // TabChangedEvent relies on this order when it sets the active button.
            _dayButton = TabButtons.Buttons[0];
            _monthButton = TabButtons.Buttons[1];
            _yearButton = TabButtons.Buttons[2];

            YearPickerLabel.Effects.Add(Effect.Resolve("Effects.UnderlineEffect"));
            DatePickerLabel.Effects.Add(Effect.Resolve("Effects.UnderlineEffect"));
        }

        async void CheckForUpdates()
        {
            // Only a true result from the update triggers a new render. It uses the current day
            // and whichever page is chosen at that moment.
            bool updated = await new DataLoader().Update(false);
            if (updated)
            {
                RenderPage(false, DateTimeHelper.CurrentDay, ChosenPage);
            }
        }

        void RenderInitialGraph()
        {
            ChosenPage = SubPage.YEAR;
            ShowYearPicker = true;
            Model = OxyPlotHelpers.CreateModel();
            RenderPage(false, DateTimeHelper.CurrentYear, SubPage.YEAR);
            UsageUntilNowText = GetUsageUntilNowText(DateTimeHelper.CurrentYear, SubPage.YEAR); 
            // Index 0 is the newest year, so the picker opens on the current year to match the
            // graph just requested.
            YearPicker.SelectedIndex = 0;
        }

        void SetTotalConsumptionHeaders(List<double> costs, List<double> energyValues)
        {
            // The energy sum is divided by 1000 for UsedKwh. For example, values 1500 and 2500 sum
            // to 4000 and show as 4.
            UsedMoney = costs.Sum();
            UsedKwh = energyValues.Sum() / 1000;
        }

        /**
         * RenderPage:
         * - Gets the data
         * - Calls the respective error handling render
         * - which calls the respective graph model
         */
        async void RenderPage(bool isPickerRequest, DateTime date, SubPage pageType)
        {
            // Only the latest render shows its result; an older one that finishes later is dropped.
            var render = ++_renderCount;
            IsError = false;
            IsRequesting = true;
            GraphModel model;
            Consumption previous;
            Consumption current;

            // The previous period is the same date moved back one year, month or day. With a month
            // date of 2020-03-31, AddMonths(-1) clamps it to 2020-02-29.
            if (pageType == SubPage.YEAR)
            {
                model = new YearModel();
                current = new Consumption(ConsumptionRanges.Year, true) { DateTime = date };
                previous = new Consumption(ConsumptionRanges.Year, false) { DateTime = date.AddYears(-1) };
            }
            else if (pageType == SubPage.MONTH)
            {
                model = new MonthModel();
                current = new Consumption(ConsumptionRanges.Month, true) { DateTime = date };
                previous = new Consumption(ConsumptionRanges.Month, false) { DateTime = date.AddMonths(-1) };
            }
            else
            { //Day
                model = new DayModel();
                current = new Consumption(ConsumptionRanges.Day, true) { DateTime = date };
                previous = new Consumption(ConsumptionRanges.Day, false) { DateTime = date.AddDays(-1) };
            }
            // The two fetches run one after the other, so a render waits for both before its
            // result is checked against _renderCount.
            await current.FetchConsumption();
            await previous.FetchConsumption();
            // A stale render returns while IsRequesting is still true. The newer render that
            // superseded it clears that flag.
            if (render != _renderCount)
                return;
            IsRequesting = false;
            // The totals and heading are updated before the error check, so they change even when
            // the graph shows an error.
            SetTotalConsumptionHeaders(current.CostValues, current.EnergyValues);
            UsageUntilNowText = GetUsageUntilNowText(date, pageType);

            ErrorResponse errorResponse;
            if (pageType == SubPage.YEAR)
            {
                errorResponse = GraphErrorHelper.HandleYearData(this, current, previous, isPickerRequest);
            }
            else if (pageType == SubPage.MONTH)
            {
                errorResponse = GraphErrorHelper.HandleMonthData(this, current, previous, isPickerRequest);
            }
            else
            { //Day
                errorResponse = GraphErrorHelper.HandleDayData(this, current, previous, isPickerRequest);
            }

            if (errorResponse.ErrorMessage != null)
            {
                ErrorMessage = errorResponse.ErrorMessage;
            }
            else
            {
                // The existing Model is passed in, so the GraphModel can reuse or replace it. On
                // an error the old graph model is kept unchanged.
                Model = model.CreateModel(current, previous, Model);
            }
        }

        string GetUsageUntilNowText(DateTime date, SubPage pageType)
        {
            var labelText = AppResources.ConsumptionFor + " ";

            if (pageType == SubPage.YEAR)
            {
                labelText += date.Year;
            }
            else if (pageType == SubPage.MONTH)
            {
                // The month name comes from the current culture. ToUpper below also uses the
                // current culture, so with en-US a March date gives a heading ending in "MARCH".
                labelText += CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(date.Month);
            }
            else if(SubPage.DAY == pageType)
            {
                // The "M" format is the culture's month-day pattern, for example "March 15" in
                // en-US.
                labelText += date.ToString("M");
            }
            return labelText.ToUpper();
        }

        void GenerateYears()
        {
            var list = new List<int>();
            var startingYear = MinimumDate.Year;
            // Lists years from the current year down to MinimumDate's year, newest first. With
            // MinimumDate in 2013, the oldest entry is 2013. Index 0 is therefore always the
            // current year.
            for (var i = DateTimeHelper.CurrentYear.Year; i >= startingYear; i--)
            {
                list.Add(i);
            }
            Years = list;
        }

        void OnYearSelected(object sender, EventArgs e)
        {
            // The picker's items come from Years, so the selected item is unboxed as an int.
            int year = (int)((Picker)sender).SelectedItem;

            // Picker-driven renders pass true for isPickerRequest and always use January 1 of the
            // chosen year.
            RenderPage(true, new DateTime(year, 1, 1), SubPage.YEAR);
            GASCall.Track_App_Event(GAEventCategory.ButtonPress, "Skiftet år", year.ToString());
        }

        void OnMonthSelected(object sender, DateChangedEventArgs e)
        {
            // The full picked date is passed on. Only its month and year matter for the heading,
            // but the Consumption receives the whole date.
            RenderPage(true, e.NewDate, SubPage.MONTH);
            GASCall.Track_App_Event(GAEventCategory.ButtonPress, "Skiftet måned", e.NewDate.ToString());
        }

        void OnDateSelected(object sender, DateChangedEventArgs e)
        {
            RenderPage(true, e.NewDate, SubPage.DAY);
            GASCall.Track_App_Event(GAEventCategory.ButtonPress, "Skiftet dag", e.NewDate.ToString());
        }

        void TabChangedEvent(object sender, EventArgs e)
        {
            IsError = false;
            // The event carries a resource key name such as "Day" rather than the localized label
            // text. The cases below compare against those key names via nameof.
            string filter = ((StringEvent)e).String;
            // All three pickers are hidden first, so exactly one becomes visible after the switch.
            ShowYearPicker = false;
            ShowMonthPicker = false;
            ShowDatePicker = false;
            switch (filter)
            {
                case nameof(AppResources.Day):
                    _tabButtons.ActiveButton = _dayButton;
                    DayClicked(sender, e);
                    ShowDatePicker = true;
                    break;
                case nameof(AppResources.Month):
                    _tabButtons.ActiveButton = _monthButton;
                    MonthClicked(sender, e);
                    ShowMonthPicker = true;
                    break;
                case nameof(AppResources.Year):
                    _tabButtons.ActiveButton = _yearButton;
                    YearClicked(sender, e);
                    ShowYearPicker = true;
                    break;
                // Any unrecognised key renders the year view but leaves the active tab button
                // unchanged.
                default:
                    YearClicked(sender, e);
                    ShowYearPicker = true;
                    break;
            }

        }

        void DayClicked(object sender, EventArgs e)
        {
            // The page view is tracked only when the page actually changes. The render below runs
            // on every click, which resets the graph to the current day.
            if (ChosenPage != SubPage.DAY)
            {
                ChosenPage = SubPage.DAY;
                GASCall.Track_App_Page($"{Title} - Dag");
            }
            RenderPage(false, DateTimeHelper.CurrentDay, SubPage.DAY);
        }

        void MonthClicked(object sender, EventArgs e)
        {
            if (ChosenPage != SubPage.MONTH)
            {
                ChosenPage = SubPage.MONTH;
                GASCall.Track_App_Page($"{Title} - Måned");
            }
            RenderPage(false, DateTimeHelper.CurrentMonth, SubPage.MONTH);
        }

        void YearClicked(object sender, EventArgs e)
        {
            if (ChosenPage != SubPage.YEAR)
            {
                ChosenPage = SubPage.YEAR;
                GASCall.Track_App_Page($"{Title} - År");
            }
            RenderPage(false, DateTimeHelper.CurrentYear, SubPage.YEAR);
        }

        protected override void OnAppearing()
        {
            // Appearing resets ChosenPage to YEAR and logs a year page view. No render is started
            // and the picker flags are left as they are.
            ChosenPage = SubPage.YEAR;
            GASCall.Track_App_Page($"{Title} - År");
        }

        void OnYearLabelClicked(object sender, EventArgs e)
        {
            // Focusing the hidden picker opens its selection dialog, so the label acts as the
            // picker's visible trigger.
            YearPicker.Focus();
        }

        void OnDateLabelClicked(object sender, EventArgs e)
        {
            DatePicker.Focus();
        }
    }
}
