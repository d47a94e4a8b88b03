using Dinghy.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dinghy.Pages.Partials
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HousingSolarPanels
    {
        private YesNoEnum _selectedElement;

        public YesNoEnum SelectedChoice
        {
            get => _selectedElement;
            set { DeSelectAll(); SetSelectedElement(value); }
        }

        public HousingSolarPanels()
        {
            InitializeComponent();
        }

        public YesNoEnum GetSelectedElement()
        {
            return _selectedElement;
        }

        private void SetSelectedElement(YesNoEnum numLiving)
        {
            // One is the Yes tile and Two the No tile; any other value is only stored, with no
            // tile highlighted.
            switch (numLiving)
            {
                case YesNoEnum.Yes:
                    One.BackgroundColor = Color.White;
                    YesLabel.TextColor = DinghyColors.ChooserText;
                    break;
                case YesNoEnum.No:
                    Two.BackgroundColor = Color.White;
                    NoLabel.TextColor = DinghyColors.ChooserText;
                    break;
            }
            _selectedElement = numLiving;
        }

        private void DeSelectAll()
        {
            // Restores the unselected look set in the XAML: blue tile, white text.
            switch (_selectedElement)
            {
                case YesNoEnum.Yes:
                    One.BackgroundColor = DinghyColors.TransparentBlue;
                    YesLabel.TextColor = Color.White;
                    break;
                case YesNoEnum.No:
                    Two.BackgroundColor = DinghyColors.TransparentBlue;
                    NoLabel.TextColor = Color.White;
                    break;
            }
        }

        private void SelectYes(object sender, System.EventArgs e)
        {
            // Tapping the tile that is already chosen changes nothing.
            if (_selectedElement == YesNoEnum.Yes) return;
            // Must run before SetSelectedElement, because it reads _selectedElement to find which
            // tile to reset to the unselected colors.
            DeSelectAll();
            SetSelectedElement(YesNoEnum.Yes);
        }

        private void SelectNo(object sender, System.EventArgs e)
        {
            if (_selectedElement == YesNoEnum.No) return;
            DeSelectAll();
            SetSelectedElement(YesNoEnum.No);
        }
    }
}
