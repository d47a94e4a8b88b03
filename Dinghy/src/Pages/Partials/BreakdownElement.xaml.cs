/*
 * A tappable row in an energy-usage breakdown. The constructor turns a category key into a display
 * name, stores the usage share and cost, and derives a bar width from the screen width. It then
 * binds the view to itself. A tap fills one reusable popup with these values and pushes it.
 */
using Dinghy.Helpers;
using Dinghy.Common;
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dinghy.Pages.Partials
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BreakdownElement : StackLayout
    {
        string _category;

        public string Category
        {
            get => _category;
            // Each setter raises change notification on every assignment, even when the value is
            // unchanged.
            set
            {
                _category = value;
                OnPropertyChanged();
            }
        }

        string _categoryKey;

        public string CategoryKey
        {
            get => _categoryKey;
            set
            {
                _categoryKey = value;
                OnPropertyChanged();
            }
        }

        string _icnSource;

        public string IcnSource
        {
            get => _icnSource;
            set
            {
                _icnSource = value;
                OnPropertyChanged();
            }
        }

        double _usagePercentage;

        public double UsagePercentage
        {
            get => _usagePercentage;
            set
            {
                _usagePercentage = value;
                OnPropertyChanged();
            }
        }

        double _usageMoney;

        public double UsageMoney
        {
            get => _usageMoney;
            set
            {
                _usageMoney = value;
                OnPropertyChanged();
            }
        }

        double _percentageUsageWithScreenWidth;

        /// <summary>
        /// This is the usage percentage taken as a share of App.ScreenWidth. For example, a width
        /// of 400 and 25 percent gives 4 × 25 = 100.
        /// </summary>
        public double PercentageUsageWithScreenWidth
        {
            get => _percentageUsageWithScreenWidth;
            set
            {
                _percentageUsageWithScreenWidth = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// One popup is created per element and reused on every tap, with its fields overwritten
        /// each time.
        /// </summary>
        Modal _modal;

        public BreakdownElement(string categoryKey, string icnSource, double usagePercentage, double usageMoney)
        {
            CategoryKey = categoryKey;
            Category = EnergyCategoryHelper.getBreakdownName(categoryKey);
            IcnSource = icnSource;
            UsagePercentage = usagePercentage;
            UsageMoney = usageMoney;
            // This is computed once from the argument, so setting UsagePercentage later leaves the
            // width unchanged.
            PercentageUsageWithScreenWidth = ((App.ScreenWidth / 100) * usagePercentage);
            _modal = new Modal();
            InitializeComponent();
            // The element is its own binding context, so the XAML bindings read the properties
            // above.
            this.BindingContext = this;
        }

        private async void BreakdownTapped(object sender, EventArgs e)
        {
            _modal.Header = Category;
            _modal.ModalIcon = IcnSource;
            // Both values are rounded to whole numbers. For example, 12.6 and 349.4 show as "13% |
            // 349" followed by the currency text.
            _modal.Subtitle = Math.Round(UsagePercentage, 0) + "% | " + Math.Round(UsageMoney, 0) + " " + Resx.AppResources.Kr;
            _modal.Description = EnergyCategoryHelper.getBreakdownDescription(CategoryKey);
            await Navigation.PushPopupAsync(_modal);
        }
    }
}
