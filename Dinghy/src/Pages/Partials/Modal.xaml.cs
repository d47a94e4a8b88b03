/*
 * A popup page that shows a header, icon, subtitle and description, each held in a string property
 * that raises a change notification whenever it is set. The page is its own binding context, so
 * bindings read these properties directly. Tapping pops the topmost popup, and on disappearing all
 * four values reset to empty strings.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dinghy.Pages.Partials
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Modal : Rg.Plugins.Popup.Pages.PopupPage
    {
        #region Properties
        private string _header;
        public string Header
        {
            get => _header;
            set
            {
                _header = value;
                // With no argument, OnPropertyChanged takes the calling member's name, here
                // Header, so bindings on that property refresh.
                this.OnPropertyChanged();
            }
        }

        private string _modalIcon;
        public string ModalIcon
        {
            get => _modalIcon;
            set
            {
                _modalIcon = value;
                this.OnPropertyChanged();
            }
        }

        private string _subtitle;
        public string Subtitle
        {
            get => _subtitle;
            set
            {
                _subtitle = value;
                this.OnPropertyChanged();
            }
        }


        private string _description;
        public string Description
        {
            get => _description;
            set
            {
                _description = value;
                this.OnPropertyChanged();
            }
        }

        #endregion

        public Modal()
        {
            InitializeComponent();
            // Setting the page as its own binding context lets bindings resolve against Header,
            // Subtitle, ModalIcon and Description.
            this.BindingContext = this;
        }

        private async void ModalTapped(object sender, EventArgs eventArgs)
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.PopAsync();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Resetting through the setters raises a notification for each property, so bound
            // views are blanked too.
            ClearValues();
        }

        private void ClearValues()
        {
            Header = "";
            Subtitle = "";
            ModalIcon = "";
            Description = "";
        }
    }
}
