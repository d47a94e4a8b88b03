/*
 * A two-tile yes/no chooser: tapping the Yes or No tile, or assigning SelectedChoice, clears the
 * highlight on the current tile, highlights the new one and records it. A highlighted tile gets a
 * white background with chooser-coloured text, and a cleared one goes back to transparent blue
 * with white text.
 */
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
            // DeSelectAll must run first because it reads the old _selectedElement to find which
            // tile to reset; reversing the order would reset the newly chosen tile instead.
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

        private void SetSelectedElement(YesNoEnum choice)
        {
            // Any value other than Yes or No is only stored, with no tile highlighted.
            switch (choice)
            {
                case YesNoEnum.Yes:
                    Yes.BackgroundColor = Color.White;
                    YesLabel.TextColor = DinghyColors.ChooserText;
                    break;
                case YesNoEnum.No:
                    No.BackgroundColor = Color.White;
                    NoLabel.TextColor = DinghyColors.ChooserText;
                    break;
            }
            _selectedElement = choice;
        }

        private void DeSelectAll()
        {
            // Only the tile matching the stored choice is reset, and the field keeps its old value
            // until SetSelectedElement overwrites it.
            switch (_selectedElement)
            {
                case YesNoEnum.Yes:
                    Yes.BackgroundColor = DinghyColors.TransparentBlue;
                    YesLabel.TextColor = Color.White;
                    break;
                case YesNoEnum.No:
                    No.BackgroundColor = DinghyColors.TransparentBlue;
                    NoLabel.TextColor = Color.White;
                    break;
            }
        }

        private void SelectYes(object sender, System.EventArgs e)
        {
            // Tapping the tile that is already selected returns early and changes no colours.
            if (_selectedElement == YesNoEnum.Yes) return;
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
