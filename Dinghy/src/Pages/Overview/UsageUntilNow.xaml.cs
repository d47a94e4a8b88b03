/*
 * A self-bound stack layout that shows the household's energy use and cost so far this month. On
 * construction it fetches the energy total and then the cost total through one shared helper,
 * which records each response's status in DataStatus. Each total falls back to zero when that
 * status reports a failure. The header shows a fetching message first, then either the month name
 * or an error text. Tapping opens a single popup that is reused on every tap.
 */
using System;
using System.Linq;
using BottomBar.XamarinForms;
using Dinghy.Common;
using Dinghy.Models;
using Dinghy.Pages.Partials;
using Dinghy.Resx;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dinghy.Pages.Overview
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UsageUntilNow : StackLayout
    {
        private DockProvider _dock;
        private readonly Modal _modal;

        public double UsageKwh
        {
            get => _usageKwh;
            set
            {
                //  Watt to kilowatt
                _usageKwh = (value / 1000);
                OnPropertyChanged("UsageKwh");
            }
        }

        private double _usageKwh;

        public double UsageKr
        {
            get => _usageKr;
            set
            {
                _usageKr = value;
                OnPropertyChanged("UsageKr");
            }
        }

        private double _usageKr;

        public string UsageHeader
        {
            get => _usageHeader;
            set
            {
                // Stored upper-cased whatever case the caller passes; value must not be null.
                _usageHeader = value.ToUpper();
                OnPropertyChanged("UsageHeader");
            }
        }
        
        private string _usageHeader;


        public UsageUntilNow()
        {
            _modal = new Modal();
            InitializeComponent();
            // Binds the XAML to this control, so each setter's OnPropertyChanged refreshes the
            // display.
            BindingContext = this;
            // Not awaited, so the constructor returns before data arrives and values appear later
            // through property notifications.
            InitializeApi();
        }

        async void UsageUntilNowTapped(object sender, EventArgs e)
        {
            var date = DateTimeHelper.CurrentMonth;
            _modal.Header = AppResources.EstimatedConsumptionSoFarIn + " " + System.Globalization.CultureInfo.CurrentCulture.
                DateTimeFormat.GetMonthName(date.Month);
            _modal.Description = AppResources.UsageUntilNowModalDescription;
            await Navigation.PushPopupAsync(_modal, true);
        }

        async void InitializeApi()
        {
            _dock = new DockProvider();
            UsageHeader = AppResources.FetchingConsumption;
            await GetTotalUsageWatts(MarketUserProvider.Customer.HouseholdId);
            // Runs after the energy request, so the status check below reflects the cost response
            // only.
            await GetTotalUsageKr(MarketUserProvider.Customer.HouseholdId);
            
            if (DataStatus.ConsumptionCurrentMonth)
            {
                UsageHeader = AppResources.EstimatedConsumptionSoFarIn + " " + System.Globalization.CultureInfo.CurrentCulture.
                                  DateTimeFormat.GetMonthName(DateTimeHelper.CurrentMonth.Month).ToUpper();
            }
            else
            {
                UsageHeader = AppResources.UsageUntilNowError;
            }
        }
        
        
        private async System.Threading.Tasks.Task<BaseConsumption> GetTotalUsage(string householdId, string unit)
        {
            var response = await _dock.GetMonthlyConsumption(
                householdId,
                unit,
                DateTimeHelper.CurrentMonth.Year,
                DateTimeHelper.CurrentMonth.Month,
                true);
            // Callers read DataStatus.ConsumptionCurrentMonth right after this to decide whether
            // the returned data is usable.
            DataStatus.ConsumptionDataStatusCurrentMonth = response.StatusCode;
            return response.Data;
        }

        async System.Threading.Tasks.Task GetTotalUsageKr(string householdId)
        {
            var consumption = await GetTotalUsage(householdId, "cost");
            if (DataStatus.ConsumptionCurrentMonth)
            {
                // Sums every entry's value, e.g. 12.5 and 7.5 give 20.
                UsageKr = consumption.Consumption.Select(x => x.Value).Sum();
            }
            else
            {
                UsageKr = 0;
            }
        }

        async System.Threading.Tasks.Task GetTotalUsageWatts(string householdId)
        {
            var consumption = await GetTotalUsage(householdId, "energy");
            if (DataStatus.ConsumptionCurrentMonth)
            {
                // E.g. entries of 1500 and 2500 sum to 4000, which the setter stores as 4 kWh.
                UsageKwh = consumption.Consumption.Select(x => x.Value).Sum();
            }
            else
            {
                UsageKwh = 0;
            }
        }
    }
}
