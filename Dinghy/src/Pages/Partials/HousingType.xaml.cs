/*
 * Shows four housing-type tiles and tracks which one is chosen in a single field,
 * _selectedElement. The SelectedHouse setter and the tile event handlers follow the same path:
 * DeSelectAll repaints the tile named by the old value in its unselected look, then
 * SetSelectedHouse paints the new tile in its selected look and stores the new value. The order
 * matters because DeSelectAll finds the old tile by reading the field that SetSelectedHouse then
 * overwrites. The handlers return early when their tile is already chosen, but the setter always
 * repaints.
 */
using Dinghy.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dinghy.Pages.Partials
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HousingType : StackLayout
    {
        /// <summary>
        /// Holds the current choice and starts as the enum's default value; DeSelectAll reads it to
        /// decide which tile to restore.
        /// </summary>
        private HousingTypeEnum _selectedElement;

        public HousingType()
        {
            // Set before InitializeComponent so that bindings in the markup resolve against this
            // control from the start.
            BindingContext = this;
            InitializeComponent();
        }

        /// <summary>
        /// Setting this restores the tile that is already highlighted, then highlights the given
        /// tile and stores it.
        /// </summary>
        public HousingTypeEnum SelectedHouse
        {
            get { return _selectedElement; }
            set { DeSelectAll(); SetSelectedHouse(value); }
        }

        /// <summary>
        /// Returns the same stored value as the SelectedHouse getter.
        /// </summary>
        public HousingTypeEnum GetSelectedElement()
        {
            return _selectedElement;
        }

        /// <summary>
        /// Repaints only the tile named by _selectedElement with a transparent blue background, a
        /// white icon and white text; a value that matches none of the four cases changes nothing.
        /// </summary>
        private void DeSelectAll()
        {
            switch (_selectedElement)
            {
                case HousingTypeEnum.House:
                    House.BackgroundColor = DinghyColors.TransparentBlue;
                    HouseImage.Source = "icn_white_hus.png";
                    HouseLabel.TextColor = Color.White;
                    break;
                case HousingTypeEnum.TownHouse:
                    ConnectedHouse.BackgroundColor = DinghyColors.TransparentBlue;
                    ConnectedImage.Source = "icn_white_rekkehus.png";
                    ConnectedLabel.TextColor = Color.White;
                    break;
                case HousingTypeEnum.Apartment:
                    Apartment.BackgroundColor = DinghyColors.TransparentBlue;
                    ApartmentImage.Source = "icn_white_leilighet.png";
                    ApartmentLabel.TextColor = Color.White;
                    break;
                case HousingTypeEnum.Cabin:
                    Cabin.BackgroundColor = DinghyColors.TransparentBlue;
                    CabinImage.Source = "icn_white_hytte.png";
                    CabinLabel.TextColor = Color.White;
                    break;
            }
        }

        /// <summary>
        /// Gives the matching tile a white background, a blue icon and the chooser text colour. It
        /// stores the value even when no case matches, so the next DeSelectAll then restores
        /// nothing.
        /// </summary>
        private void SetSelectedHouse(HousingTypeEnum houseType)
        {
            switch (houseType)
            {
                case HousingTypeEnum.House:
                    House.BackgroundColor = Color.White;
                    HouseImage.Source = "icn_blue_hus.png";
                    HouseLabel.TextColor = DinghyColors.ChooserText;
                    break;
                case HousingTypeEnum.TownHouse:
                    ConnectedHouse.BackgroundColor = Color.White;
                    ConnectedImage.Source = "icn_blue_rekkehus.png";
                    ConnectedLabel.TextColor = DinghyColors.ChooserText;
                    break;
                case HousingTypeEnum.Apartment:
                    Apartment.BackgroundColor = Color.White;
                    ApartmentImage.Source = "icn_blue_leilighet.png";
                    ApartmentLabel.TextColor = DinghyColors.ChooserText;
                    break;
                case HousingTypeEnum.Cabin:
                    Cabin.BackgroundColor = Color.White;
                    CabinImage.Source = "icn_blue_hytte.png";
                    CabinLabel.TextColor = DinghyColors.ChooserText;
                    break;
            }

            _selectedElement = houseType;
        }

        /// <summary>
        /// Skips the repaint when House is already chosen; otherwise it restores the old tile and
        /// then highlights this one, in the same order as the setter.
        /// </summary>
        private void SelectHouse(object sender, System.EventArgs e)
        {
            if (_selectedElement == HousingTypeEnum.House)
            {
                return;
            }

            DeSelectAll();
            SetSelectedHouse(HousingTypeEnum.House);
        }

        /// <summary>
        /// Same as SelectHouse, but for the TownHouse tile.
        /// </summary>
        private void SelectConnectedHouse(object sender, System.EventArgs e)
        {
            if (_selectedElement == HousingTypeEnum.TownHouse)
            {
                return;
            }

            DeSelectAll();
            SetSelectedHouse(HousingTypeEnum.TownHouse);
        }

        /// <summary>
        /// Same as SelectHouse, but for the Apartment tile.
        /// </summary>
        private void SelectApartment(object sender, System.EventArgs e)
        {
            if (_selectedElement == HousingTypeEnum.Apartment)
            {
                return;
            }

            DeSelectAll();
            SetSelectedHouse(HousingTypeEnum.Apartment);
        }

        /// <summary>
        /// Same as SelectHouse, but for the Cabin tile.
        /// </summary>
        private void SelectCabin(object sender, System.EventArgs e)
        {
            if (_selectedElement == HousingTypeEnum.Cabin)
            {
                return;
            }

            DeSelectAll();
            SetSelectedHouse(HousingTypeEnum.Cabin);
        }
    }
}
