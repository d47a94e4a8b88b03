/*
 * A two-option cooking-type chooser that keeps the current choice and repaints the Power and Gas
 * views to match: the selected one gets a white background and chooser text color, the other gets
 * transparent blue with white text. The tap handlers and the SelectedCooking setter both clear the
 * old highlight before applying the new one.
 */
using System;
using Dinghy.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dinghy.Pages.Partials
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HousingCooking : StackLayout
    {
        /// <summary>
        /// Both the highlighting and the clearing are driven by this value, and DeSelectAll uses it
        /// to find which view to repaint.
        /// </summary>
        private CookingTypeEnum _selectedElement;

        public CookingTypeEnum SelectedCooking
        {
            get { return _selectedElement; }
            // Order matters: DeSelectAll must read the old value before SetSelectedElement
            // overwrites it.
            set { DeSelectAll(); SetSelectedElement(value); }
        }

        public HousingCooking()
        {
            InitializeComponent();
        }


        public CookingTypeEnum GetSelectedElement()
        {
            return _selectedElement;
        }

        private void SetSelectedElement(CookingTypeEnum cookingType)
        {
            switch (cookingType)
            {
                case CookingTypeEnum.Electricity:
                    Power.BackgroundColor = Color.White;
                    PowerLabel.TextColor = DinghyColors.ChooserText;
                    break;
                case CookingTypeEnum.Gas:
                    Gas.BackgroundColor = Color.White;
                    GasLabel.TextColor = DinghyColors.ChooserText;
                    break;
                // Other values change no colors but are still stored below.
                default:
                    break;
            }

            _selectedElement = cookingType;
        }


        private void DeSelectAll()
        {
            switch (_selectedElement)
            {
                case CookingTypeEnum.Electricity:
                    Power.BackgroundColor = DinghyColors.TransparentBlue;
                    PowerLabel.TextColor = Color.White;
                    break;
                case CookingTypeEnum.Gas:
                    Gas.BackgroundColor = DinghyColors.TransparentBlue;
                    GasLabel.TextColor = Color.White;
                    break;
                default:
                    break;
            }
        }

        private void SelectPower(object sender, EventArgs e)
        {
            // Tapping the option that is already selected does nothing.
            if (_selectedElement == CookingTypeEnum.Electricity)
                return;

            DeSelectAll();
            SetSelectedElement(CookingTypeEnum.Electricity);
        }

        private void SelectGas(object sender, EventArgs e)
        {
            if (_selectedElement == CookingTypeEnum.Gas)
                return;

            DeSelectAll();
            SetSelectedElement(CookingTypeEnum.Gas);
        }
    }
}
