/*
 * Lets the user pick one of four housing sizes and shows the choice by restyling one frame and its
 * label. A single field holds the current size. The property setter and the four tap handlers all
 * restyle through DeSelectAll and then SetSelectedElement, so only the old and new choices are
 * touched. The selected item gets a white background with chooser-colored text, and the others get
 * a translucent blue background with white text.
 */
using Dinghy.Common;
using Dinghy.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dinghy.Pages.Partials
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HousingSize : StackLayout
    {
        /// <summary>
        /// DeSelectAll reads this to know which item to restyle, so it must still hold the old size
        /// when DeSelectAll runs.
        /// </summary>
        private HousingSizeEnum _selectedElement;

        public HousingSize()
        {
            InitializeComponent();
            // Bindings in the XAML resolve against this control's own members.
            this.BindingContext = this;
        }

        public HousingSizeEnum SelectedHouseSize
        {
            get
            {
                return _selectedElement;
            }
            set
            {
                DeSelectAll();
                // Setting the same size again is harmless, because DeSelectAll clears its styling
                // and this call restores it.
                SetSelectedElement(value);
            }
        }

        #region Public Methods

        /// <summary>
        /// Returns the same value as the SelectedHouseSize getter.
        /// </summary>
        public HousingSizeEnum GetSelectedElement()
        {
            return _selectedElement;
        }

        #endregion


        #region Private Methods

        /// <summary>
        /// A value outside the four listed cases changes no colors but is still stored.
        /// </summary>
        private void SetSelectedElement(HousingSizeEnum houseSize)
        {
            switch (houseSize)
            {
                case HousingSizeEnum.Small:
                    Small.BackgroundColor = Color.White;
                    SmallLabel.TextColor = DinghyColors.ChooserText;
                    break;
                case HousingSizeEnum.Medium:
                    Medium.BackgroundColor = Color.White;
                    MediumLabel.TextColor = DinghyColors.ChooserText;
                    break;
                case HousingSizeEnum.Large:
                    Large.BackgroundColor = Color.White;
                    LargeLabel.TextColor = DinghyColors.ChooserText;
                    break;
                case HousingSizeEnum.XLarge:
                    Xlarge.BackgroundColor = Color.White;
                    XLabel.TextColor = DinghyColors.ChooserText;
                    break;
                default:
                    break;
            }

            _selectedElement = houseSize;
        }

        /// <summary>
        /// Restyles only the item named by _selectedElement rather than all four, relying on the
        /// stored size being the only highlighted item.
        /// </summary>
        private void DeSelectAll()
        {
            switch (_selectedElement)
            {
                case HousingSizeEnum.Small:
                    Small.BackgroundColor = DinghyColors.TransparentBlue;
                    SmallLabel.TextColor = Color.White;
                    break;
                case HousingSizeEnum.Medium:
                    Medium.BackgroundColor = DinghyColors.TransparentBlue;
                    MediumLabel.TextColor = Color.White;
                    break;
                case HousingSizeEnum.Large:
                    Large.BackgroundColor = DinghyColors.TransparentBlue;
                    LargeLabel.TextColor = Color.White;
                    break;
                case HousingSizeEnum.XLarge:
                    Xlarge.BackgroundColor = DinghyColors.TransparentBlue;
                    XLabel.TextColor = Color.White;
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Event Handlers
        private void SelectHouseSizeSmall(object sender, EventArgs e)
        {
            // Tapping the size that is already selected does nothing, which skips a needless
            // restyle.
            if (_selectedElement == HousingSizeEnum.Small)
                return;

            // This must come before SetSelectedElement, which overwrites the field this call
            // reads.
            DeSelectAll();
            SetSelectedElement(HousingSizeEnum.Small);
        }

        private void SelectHouseSizeMedium(object sender, EventArgs e)
        {
            if (_selectedElement == HousingSizeEnum.Medium)
                return;

            DeSelectAll();
            SetSelectedElement(HousingSizeEnum.Medium);
        }

        private void SelectHouseSizeLarge(object sender, EventArgs e)
        {
            if (_selectedElement == HousingSizeEnum.Large)
                return;

            DeSelectAll();
            SetSelectedElement(HousingSizeEnum.Large);
        }

        private void SelectHouseSizeExtraLarge(object sender, EventArgs e)
        {
            if (_selectedElement == HousingSizeEnum.XLarge)
                return;

            DeSelectAll();
            SetSelectedElement(HousingSizeEnum.XLarge);
        }
        #endregion
    }
}
