/*
 * Shows the current month's name and up to three energy categories from the household's monthly
 * cost breakdown, fetched asynchronously when the view is built. The constructor binds the view to
 * itself, sets the month label and starts the fetch. The fetch toggles IsRequesting, then either
 * fills UsagesGrid rows or sets ErrorMessage. Setters raise OnPropertyChanged so bound controls
 * refresh.
 */
using Dinghy.Pages.Breakdown;
using Dinghy.Pages.Partials;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dinghy.Common;
using Dinghy.Helpers;
using Dinghy.Models;
using Dinghy.Resx;

namespace Dinghy.Pages.Overview {
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class MyUsage : StackLayout {
        readonly DockProvider _dockProvider = new DockProvider();
        /// <summary>
        /// Starts true so the loading state is bound before the first fetch begins.
        /// </summary>
        private bool _isRequesting = true;
        private string _currentMonth;

        public bool IsError;
        private string _errorMessage;
        public string CurrentMonth {
            get { return _currentMonth; }
            set {
                _currentMonth = value;
                OnPropertyChanged(nameof(CurrentMonth));
            }
        }

        public string ErrorMessage {
            get { return _errorMessage; }
            set {
                // Assigning a message also marks the view as errored, so callers need only set
                // this property.
                IsError = true;
                _errorMessage = value;
                OnPropertyChanged(nameof(ErrorMessage));
            }
        }

        public string Usage { get; set; }

        public bool IsRequesting {
            get { return _isRequesting; }
            set {
                _isRequesting = value;
                OnPropertyChanged(nameof(IsRequesting));
            }
        }

        public MyUsage() {
            InitializeComponent();
            // Binding to itself lets the XAML read CurrentMonth, IsRequesting and ErrorMessage
            // directly.
            BindingContext = this;
            CurrentMonth = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat
                .GetMonthName(DateTimeHelper.CurrentMonth.Month)
                .ToUpper();
            // Not awaited: the constructor returns while the request runs, and results arrive
            // later on the view.
            GetBreakdown();
        }

        private async void GetBreakdown() {
            var month = DateTimeHelper.CurrentMonth;
            IsRequesting = true;
            var res = await _dockProvider.GetBreakdownMonth(MarketUserProvider.Customer.HouseholdId, "cost", month.Year, month.Month, true);
            // The branch follows the DataStatus.Breakdown flag, not a check on res itself.
            if (DataStatus.Breakdown) {
                // Sorted by largest share first, so earlier grid rows receive the bigger
                // categories.
                var orderedCategories = res.Data.Values.OrderByDescending(x => x.PercentOfTotalUsage).ToList();
                AddElementsToView(orderedCategories);
            } else {
                IsError = true;
                ErrorMessage = AppResources.BreakdownError;
                IsRequesting = false;
            }
        }

        private void AddElementsToView(IEnumerable<EnergyCategory> categories) {
            IsRequesting = false;
            var validCategoriesExceptOther = EnergyCategoryHelper.GetValidCategoriesExceptOther(categories as EnergyCategory[] ?? categories.ToArray());
            
            // Caps rows at three: five valid categories fill rows 0–2, while two fill only rows 0
            // and 1.
            for (var i = 0; i < Math.Min(3, validCategoriesExceptOther.Count); i++) {
                var category = validCategoriesExceptOther.ElementAt(i);
                var icon = EnergyCategoryHelper.GetIcon(category.Category);
                var categoryStackLayout = new StackLayout {
                    Children = { new BreakdownElement(category.Category, icon, category.PercentOfTotalUsage, category.Usage) }
                };
                // Every category is placed in column 0, at row index i.
                UsagesGrid.Children.Add(categoryStackLayout, 0, i);
            }
        }

        /// <summary>
        /// Pushes a new BreakdownPage onto the navigation stack.
        /// </summary>
        private async void FullstendigOversiktClicked(object sender, EventArgs e) {
            await Navigation.PushAsync(new BreakdownPage());
        }
    }
}
