using System;
using Dinghy.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dinghy.Pages.Partials
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HousingCooking : StackLayout
    {
        private CookingTypeEnum _selectedElement;

        public CookingTypeEnum SelectedCooking
        {
            get { return _selectedElement; }
            set { SetSelectedElement(value); }
        }

        public HousingCooking()
        {
            InitializeComponent();
        }


        public CookingTypeEnum GetSelectedElement()
        {
            return _selectedElement;
        }

        /// <summary>
        /// Only highlights the given option and stores it; it never resets the other one, so a
        /// change of choice needs DeSelectAll first.
        /// </summary>
        private void SetSelectedElement(CookingTypeEnum cookingType)
        {
            switch (cookingType)
            {
                case CookingTypeEnum.POWER:
                    Power.BackgroundColor = Color.White;
                    PowerLabel.TextColor = DinghyColors.ChooserText;
                    break;
                case CookingTypeEnum.GAS:
                    Gas.BackgroundColor = Color.White;
                    GasLabel.TextColor = DinghyColors.ChooserText;
                    break;
                // Any other value changes no colours but is still stored.
                default:
                    break;
            }

            _selectedElement = cookingType;
        }


        /// <summary>
        /// Resets only the option named by _selectedElement, so it must run before that field is
        /// overwritten.
        /// </summary>
        private void DeSelectAll()
        {
            switch (_selectedElement)
            {
                case CookingTypeEnum.POWER:
                    Power.BackgroundColor = DinghyColors.TransparentBlue;
                    PowerLabel.TextColor = Color.White;
                    break;
                case CookingTypeEnum.GAS:
                    Gas.BackgroundColor = DinghyColors.TransparentBlue;
                    GasLabel.TextColor = Color.White;
                    break;
                default:
                    break;
            }
        }

        private void SelectPower(object sender, EventArgs e)
        {
            // Tapping the chosen option again keeps it selected; a tap never clears the choice.
            if (_selectedElement == CookingTypeEnum.POWER)
                return;

            DeSelectAll();
            SetSelectedElement(CookingTypeEnum.POWER);
        }

        private void SelectGas(object sender, EventArgs e)
        {
            if (_selectedElement == CookingTypeEnum.GAS)
                return;

            DeSelectAll();
            SetSelectedElement(CookingTypeEnum.GAS);
        }
    }
}
