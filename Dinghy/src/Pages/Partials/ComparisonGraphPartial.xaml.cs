/*
 * Builds a Grid that compares your spending with another's in one category as two horizontal bars,
 * each with a money figure, under the category label and icon. The constructor fills every
 * property and scales both bar widths to the screen width. Only then does it load the XAML and
 * bind it to this instance. Each property setter raises a change notification, so later
 * assignments also update the bound views.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dinghy.Pages.Partials
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ComparisonGraphPartial : Grid
    {
        string _comparisonLabel;
        public string ComparisonLabel
        {
            get
            {
                return _comparisonLabel;
            }
            set
            {
                _comparisonLabel = value;
                OnPropertyChanged("ComparisonLabel");
            }
        }

        string _icnSource;
        public string IcnSource
        {
            get
            {
                return _icnSource;
            }
            set
            {
                _icnSource = value;
                OnPropertyChanged("IcnSource");
            }
        }

        double _yourGraphWidth;
        public double YourGraphWidth
        {
            get
            {
                return _yourGraphWidth;
            }
            set
            {
                _yourGraphWidth = value;
                OnPropertyChanged("YourGraphWidth");
            }
        }

        double _otherGraphWidth;
        public double OtherGraphWidth
        {
            get
            {
                return _otherGraphWidth;
            }
            set
            {
                _otherGraphWidth = value;
                OnPropertyChanged("OtherGraphWidth");
            }
        }

        double _yourUsedMoney;
        public double YourUsedMoney
        {
            get
            {
                return _yourUsedMoney;
            }
            set
            {
                _yourUsedMoney = value;
                OnPropertyChanged("YourUsedMoney");
            }
        }

        double _otherUsedMoney;
        public double OtherUsedMoney
        {
            get
            {
                return _otherUsedMoney;
            }
            set
            {
                _otherUsedMoney = value;
                OnPropertyChanged("OtherUsedMoney");
            }
        }

		public ComparisonGraphPartial(string category, double yourPercentage, double yourUsedMoney, double otherPercentage, double otherUsedMoney)
        {
            ComparisonLabel = category;
		    IcnSource = Helpers.EnergyCategoryHelper.GetIcon(category);

            // Space kept for the money text: the longer of the two amounts as strings, plus 3,
            // times 7; for example "1234.5" and "12" give (6 + 3) * 7 = 63.
            int textLength = (Math.Max(yourUsedMoney.ToString().Length, otherUsedMoney.ToString().Length) + 3) * 7;
            // The screen width minus 140 and the text space, divided by 100, is one percent of the
            // bar length; with width 400 and 63, 50 percent gives 197 / 100 * 50 = 98.5.
            YourGraphWidth = (App.ScreenWidth - (140 + textLength)) / 100 * yourPercentage;
            OtherGraphWidth = (App.ScreenWidth - (140 + textLength)) / 100 * otherPercentage;
            YourUsedMoney = yourUsedMoney;
            OtherUsedMoney = otherUsedMoney;

            InitializeComponent();

            // Setting the context to this lets the XAML bindings read the properties set above.
            BindingContext = this;
        }
	}
}
