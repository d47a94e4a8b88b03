/*
 * A self-bound overview panel that loads the household's monthly cost estimate and a comparison
 * when it is created, then fills in a smiley, praise text and estimate, or error texts. Setting
 * either error message marks that row as failed and hides its content, so the view swaps the row
 * for the error. One tap handler switches the app's tabbed main page to its second tab and records
 * an event. Another shows a reusable popup with help text about the estimate.
 */
using System;
using System.ComponentModel;
using System.Net.Http;
using Dinghy.Common;
using Dinghy.Helpers;
using Dinghy.Models;
using Dinghy.Pages.Partials;
using Dinghy.Resx;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dinghy.Pages.Overview
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EstimatedCostThisMonth : StackLayout
    {
        /// <summary>
        /// Raises a change notification on every set, so the bound estimate text refreshes once the
        /// request assigns the response data.
        /// </summary>
        public Estimation EstimatedCost
        {
            get { return _estimatedCost; }
            set
            {
                _estimatedCost = value;
                OnPropertyChanged("EstimatedCost");
            }
        }

        /// <summary>
        /// IsErrorPraise and IsErrorEstimate are plain fields and raise no change notification.
        /// Apart from the constructor, only the error message setters change them, and only ever to
        /// true.
        /// </summary>
        public bool IsErrorPraise;
        private string _errorMessagePraise;
        public bool IsErrorEstimate;
        private string _errorMessageEstimate;
        private string _praiseText;
        private string _smileyIcon;
        private readonly DockProvider _dock;
        private Modal _modal;

        public string ErrorMessagePraise
        {
            get { return _errorMessagePraise; }
            set
            {
                // Any assignment, even of the same text, marks the praise row as failed and hides
                // it. Nothing in this class turns the row back on afterwards.
                IsErrorPraise = true;
                ShowPraise = false;
                _errorMessagePraise = value;
                OnPropertyChanged("ErrorMessagePraise");
            }
        }

        public string ErrorMessageEstimate
        {
            get { return _errorMessageEstimate; }
            set
            {
                IsErrorEstimate = true;
                ShowEstimate = false;
                _errorMessageEstimate = value;
                OnPropertyChanged("ErrorMessageEstimate");
            }
        }

        public bool ShowPraise
        {
            get { return _showPraise; }
            set
            {
                _showPraise = value;
                OnPropertyChanged("ShowPraise");
            }
        }

        public bool ShowEstimate
        {
            get { return _showEstimate; }
            set
            {
                _showEstimate = value;
                OnPropertyChanged("ShowEstimate");
            }
        }

        public string PraiseText
        {
            get { return _praiseText; }
            set
            {
                _praiseText = value;
                OnPropertyChanged("PraiseText");
            }
        }

        public string SmileyIcon
        {
            get { return _smileyIcon; }
            set
            {
                _smileyIcon = value;
                OnPropertyChanged("SmileyIcon");
            }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                OnPropertyChanged("IsLoading");
            }
        }

        /// <summary>
        /// The estimate starts at 0 and loading starts true, so bindings have values before the
        /// first request returns.
        /// </summary>
        private Estimation _estimatedCost = new Estimation() { Estimate = 0 };
        private bool _showPraise = true;
        private bool _showEstimate = true;
        private bool _isLoading = true;

        public EstimatedCostThisMonth()
        {
            InitializeComponent();
            // With the control as its own binding context, the XAML reads these properties. The
            // assignments after this line then raise notifications the bindings receive.
            BindingContext = this;
            ShowPraise = ShowEstimate = true;
            IsErrorPraise = IsErrorEstimate = false;
            _dock = new DockProvider();
            _modal = new Modal();
            // Runs fire-and-forget, so the constructor returns before any data arrives while
            // IsLoading remains true.
            GetEstimation();
        }

        private async void GetEstimation()
        {
            DateTime CurrentMonth = DateTimeHelper.CurrentMonth;
            IsLoading = true;
            try
            {
                // The comparison request finishes before the estimation request starts. Both use
                // the current customer's household id.
                Response<ComparisonObject> responseComparison =
                    await _dock.GetComparison(MarketUserProvider.Customer.HouseholdId, true);

                Response<Estimation> response =
                    await _dock.GetMonthlyEstimation(MarketUserProvider.Customer.HouseholdId, CurrentMonth.Year,
                        CurrentMonth.Month, true);
                EstimatedCost = response.Data;

                // DataStatus is read only after both requests have completed.
                if (DataStatus.Comparison)
                {
                    // The praise text is derived from the chosen icon, so the icon must be set
                    // first.
                    SmileyIcon = ComparisonHelper.GetSmileyIcon(responseComparison.Data);
                    PraiseText = ComparisonHelper.GetPraiseText(SmileyIcon);
                }
                else
                {
                    ErrorMessagePraise = AppResources.ErrorMessagePraise;
                    ShowPraise = false;
                }


                if (!DataStatus.Estimation)
                {
                    ErrorMessageEstimate = AppResources.ErrorMessageEstimate;
                }
            }
            catch (HttpRequestException)
            {
                ErrorMessagePraise = AppResources.ErrorMessagePraise;
                ErrorMessageEstimate = AppResources.ErrorMessageEstimate;
            }
            
            // A failed HTTP request shows both error texts in place of the rows and still clears
            // the loading label.
            IsLoading = false;
        }

        private void ToComparison(object sender, EventArgs e)
        {
            var mainPage = Application.Current.MainPage as TabbedPage;
            // Expects the main page to be a TabbedPage with at least two children, and selects the
            // one at index 1.
            mainPage.CurrentPage = mainPage.Children[1];

            GASCall.Track_App_Event(
                GAEventCategory.UserEngagement,
                "Navigering ",
                "Trykket \'Les hvorfor\' ");
        }

        private async void EstimatedHelpText(object sender, EventArgs e)
        {
            // The same modal instance is reused on every tap, and its description is assigned
            // again before each push.
            _modal.Description = AppResources.EstimationModal;
            await Navigation.PushPopupAsync(_modal);
        }
    }
}
