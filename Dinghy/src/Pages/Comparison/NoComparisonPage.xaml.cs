/*
 * Displays a fixed under-construction screen with no navigation bar, binding the page to itself
 * and filling an image file name, a localized description and an upper-cased localized title once
 * in the constructor. Each property setter raises a change notification so the bound XAML elements
 * pick up the value.
 */
using Dinghy.Converters;
using Dinghy.Models;
using Dinghy.Resx;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dinghy.Pages.Comparison
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoComparisonPage : BaseContentPage
    {
        private string _underConstructionMessage;
        public string UnderConstructionMessage
        {
            get { return _underConstructionMessage; }
            set
            {
                _underConstructionMessage = value;
                // The notification matters because the values are assigned after
                // InitializeComponent, once the bindings already exist.
                OnPropertyChanged(nameof(UnderConstructionMessage));
            }
        }
        private string _underConstruction;
        public string UnderConstruction
        {
            get { return _underConstruction; }
            set
            {
                _underConstruction = value;
                OnPropertyChanged(nameof(UnderConstruction));
            }
        }
        private string _underConstructionImage;
        public string UnderConstructionImage
        {
            get { return _underConstructionImage; }
            set
            {
                _underConstructionImage = value;
                OnPropertyChanged(nameof(UnderConstructionImage));
            }
        }

        public NoComparisonPage()
        {
            // The page is its own binding source, so XAML bindings resolve against these
            // properties.
            BindingContext = this;
            NavigationPage.SetHasNavigationBar(this, false);

            InitializeComponent();

            UnderConstructionImage = "icn_under_construction.png";
            UnderConstructionMessage = AppResources.UnderConstructionDescription;
            // ToUpper follows the current culture's casing rules.
            UnderConstruction = AppResources.UnderConstruction.ToUpper();
        }
    }
}
