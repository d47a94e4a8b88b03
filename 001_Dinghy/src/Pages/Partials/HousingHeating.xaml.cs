using Dinghy.Models;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dinghy.Pages.Partials
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HousingHeating : StackLayout
    {

        /// <summary>
        /// Tracks which tile is highlighted; DeSelectAll restores only this tile, so it must still
        /// name the old choice until SetSelectedElement replaces it.
        /// </summary>
        private HeatingTypeEnum _selectedElement;
        /// <summary>
        /// Stays null until options are supplied; while null every tile counts as enabled.
        /// </summary>
        private Dictionary<HeatingTypeEnum, bool> _optionsDict;

        public HousingHeating()
        {
            InitializeComponent();
          

        }

        /// <summary>
        /// Greys out the heating types that the options mark as unavailable.
        /// </summary>
        public HousingHeating(HeatingOptions options)
        {
            InitializeComponent();

            DisableOptionsThatAreNotChosen(options);
           
        }

        /// <summary>
        /// Unlike a tap, setting this highlights the tile without checking IsDisabled or restoring
        /// the previously highlighted tile.
        /// </summary>
        public HeatingTypeEnum SelectedHeating
        {
            get { return _selectedElement; }
            set { SetSelectedElement(value); }
        }

        public HeatingTypeEnum GetSelectedElement()
        {
            return _selectedElement;
        }

        /// <summary>
        /// Write-only. The same options drive both the greying and the later tap checks in
        /// IsDisabled.
        /// </summary>
        public HeatingOptions HeatingOptions
        {
            set{
                SetOptionsDictionary(value);
                DisableOptionsThatAreNotChosen(value);
            }
        }

        /// <summary>
        /// Rebuilt from scratch on each call. NONE is always false, so it reads as disabled and is
        /// sent to DisableElement, whose switch has no case for it.
        /// </summary>
        private void SetOptionsDictionary(HeatingOptions heating){
            _optionsDict = new Dictionary<HeatingTypeEnum, bool>
            {
                {HeatingTypeEnum.NONE, false},
                {HeatingTypeEnum.HEATING_ELECTRIC_RADIATORS, heating.ElectricRadiators},
                {HeatingTypeEnum.HEATING_CABLES, heating.HeatingCables},
                {HeatingTypeEnum.DISTRICT_HEATING, heating.DistrictHeating},
                {HeatingTypeEnum.HEAT_PUMP, heating.HeatPump},
                {HeatingTypeEnum.WOOD_BURNING_STOVE, heating.WoodBurningStove},
                {HeatingTypeEnum.GAS_FIREPLACE, heating.GasFireplace},
                {HeatingTypeEnum.PELLET_STOVE, heating.PelletStove},
                {HeatingTypeEnum.OIL_FURNACES, heating.OilFurnaces},
            };
        }
        
        /// <summary>
        /// Only greys tiles out. A tile greyed by an earlier call keeps its grey look if later
        /// options allow it, though taps on it work again because the dictionary is rebuilt.
        /// </summary>
        public void DisableOptionsThatAreNotChosen(HeatingOptions heating){

            // Refresh the lookup first so that IsDisabled agrees with what is greyed here.
            SetOptionsDictionary(heating);

            foreach(var ele in _optionsDict){
                if(ele.Value == false){
                    DisableElement(ele.Key);
                }           
            }
        }

        /// <summary>
        /// With no options yet, nothing is disabled, so the parameterless constructor leaves every
        /// tile tappable. A value missing from the dictionary makes the indexer throw
        /// KeyNotFoundException.
        /// </summary>
        private bool IsDisabled(HeatingTypeEnum option){
            if(_optionsDict == null){
                return false;
            }

            return !_optionsDict[option];
        }

        /// <summary>
        /// Dims the tile and greys its label. The tap handlers block the choice through IsDisabled,
        /// not through these colours.
        /// </summary>
        private void DisableElement(HeatingTypeEnum heatingType){
            switch (heatingType){
                case HeatingTypeEnum.HEATING_ELECTRIC_RADIATORS:
                    ElectricRadiators.BackgroundColor = Color.LightGray;
                    ElectricRadiators.Opacity = 0.7;
                    ElectricRadiatorsLabel.TextColor = Color.Gray;
                    break;
                case HeatingTypeEnum.HEATING_CABLES:
                    HeatingCables.BackgroundColor = Color.LightGray;
                    HeatingCables.Opacity = 0.7;
                    HeatingCablesLabel.TextColor = Color.Gray;
                    break;
                case HeatingTypeEnum.DISTRICT_HEATING:
                    DistrictHeating.BackgroundColor = Color.LightGray;
                    DistrictHeating.Opacity = 0.7;
                    DistrictHeatingLabel.TextColor = Color.Gray;
                    break;
                case HeatingTypeEnum.HEAT_PUMP:
                    HeatPump.BackgroundColor = Color.LightGray;
                    HeatPump.Opacity = 0.7;
                    HeatPumpLabel.TextColor = Color.Gray;
                    break;
                case HeatingTypeEnum.WOOD_BURNING_STOVE:
                    WoodBurningStove.BackgroundColor = Color.LightGray;
                    WoodBurningStove.Opacity = 0.7;
                    WoodBurningStoveLabel.TextColor = Color.Gray;
                    break;
                case HeatingTypeEnum.GAS_FIREPLACE:
                    GasFireplace.BackgroundColor = Color.LightGray;
                    GasFireplace.Opacity = 0.7;
                    GasFireplaceLabel.TextColor = Color.Gray;
                    break;
                case HeatingTypeEnum.PELLET_STOVE:
                    PelletStove.BackgroundColor = Color.LightGray;
                    PelletStove.Opacity = 0.7;
                    PelletStoveLabel.TextColor = Color.Gray;
                    break;
                case HeatingTypeEnum.OIL_FURNACES:
                    OilFurnaces.BackgroundColor = Color.LightGray;
                    OilFurnaces.Opacity = 0.7;
                    OilFurnacesLabel.TextColor = Color.Gray;
                    break;
            }
        }

        /// <summary>
        /// Sets opacity back to 1, so a tile selected through SelectedHeating loses any dimming
        /// from DisableElement. Values with no case, such as NONE, change no tile but are still
        /// stored.
        /// </summary>
        private void SetSelectedElement(HeatingTypeEnum heatingType)
        {

            switch (heatingType)
            {
                case HeatingTypeEnum.HEATING_ELECTRIC_RADIATORS:
                    
                    ElectricRadiators.BackgroundColor = Color.White;
                    ElectricRadiators.Opacity = 1;
                    ElectricRadiatorsLabel.TextColor = DinghyColors.ChooserText;
                    break;
                case HeatingTypeEnum.HEATING_CABLES:
                    HeatingCables.BackgroundColor = Color.White;
                    HeatingCables.Opacity = 1;
                    HeatingCablesLabel.TextColor = DinghyColors.ChooserText;
                    break;
                case HeatingTypeEnum.DISTRICT_HEATING:
                    DistrictHeating.BackgroundColor = Color.White;
                    DistrictHeating.Opacity = 1;
                    DistrictHeatingLabel.TextColor = DinghyColors.ChooserText;
                    break;
                case HeatingTypeEnum.HEAT_PUMP:
                    HeatPump.BackgroundColor = Color.White;
                    HeatPump.Opacity = 1;
                    HeatPumpLabel.TextColor = DinghyColors.ChooserText;
                    break;
                case HeatingTypeEnum.WOOD_BURNING_STOVE:
                    WoodBurningStove.BackgroundColor = Color.White;
                    WoodBurningStove.Opacity = 1;
                    WoodBurningStoveLabel.TextColor = DinghyColors.ChooserText;
                    break;
                case HeatingTypeEnum.GAS_FIREPLACE:
                    GasFireplace.BackgroundColor = Color.White;
                    GasFireplace.Opacity = 1;
                    GasFireplaceLabel.TextColor = DinghyColors.ChooserText;

                    break;
                case HeatingTypeEnum.PELLET_STOVE:
                    PelletStove.BackgroundColor = Color.White;
                    PelletStove.Opacity = 1;
                    PelletStoveLabel.TextColor = DinghyColors.ChooserText;
                    break;
                case HeatingTypeEnum.OIL_FURNACES:
                    OilFurnaces.BackgroundColor = Color.White;
                    OilFurnaces.Opacity = 1;
                    OilFurnacesLabel.TextColor = DinghyColors.ChooserText;
                    break;
            }

            // Stored only after the visuals change, matching the order the tap handlers rely on.
            _selectedElement = heatingType;
        }

        /// <summary>
        /// Restores only the tile named by _selectedElement to its starting colours from the
        /// markup. Opacity is left alone, because a selected tile already has opacity 1.
        /// </summary>
        private void DeSelectAll()
        {
            switch (_selectedElement)
            {
                case HeatingTypeEnum.HEATING_ELECTRIC_RADIATORS:
                    ElectricRadiators.BackgroundColor = DinghyColors.TransparentBlue;
                    ElectricRadiatorsLabel.TextColor = Color.White;
                    break;
                case HeatingTypeEnum.HEATING_CABLES:
                    HeatingCables.BackgroundColor = DinghyColors.TransparentBlue;
                    HeatingCablesLabel.TextColor = Color.White;
                    break;
                case HeatingTypeEnum.DISTRICT_HEATING:
                    DistrictHeating.BackgroundColor = DinghyColors.TransparentBlue;
                    DistrictHeatingLabel.TextColor = Color.White;
                    break;
                case HeatingTypeEnum.HEAT_PUMP:
                    HeatPump.BackgroundColor = DinghyColors.TransparentBlue;
                    HeatPumpLabel.TextColor = Color.White;
                    break;
                case HeatingTypeEnum.WOOD_BURNING_STOVE:
                    WoodBurningStove.BackgroundColor = DinghyColors.TransparentBlue;
                    WoodBurningStoveLabel.TextColor = Color.White;
                    break;
                case HeatingTypeEnum.GAS_FIREPLACE:
                    GasFireplace.BackgroundColor = DinghyColors.TransparentBlue;
                    GasFireplaceLabel.TextColor = Color.White;
                    break;
                case HeatingTypeEnum.PELLET_STOVE:
                    PelletStove.BackgroundColor = DinghyColors.TransparentBlue;
                    PelletStoveLabel.TextColor = Color.White;
                    break;
                case HeatingTypeEnum.OIL_FURNACES:
                    OilFurnaces.BackgroundColor = DinghyColors.TransparentBlue;
                    OilFurnacesLabel.TextColor = Color.White;
                    break;
            }
        }

        /// <summary>
        /// Every tap handler follows the same steps: ignore disabled types, ignore a repeat tap,
        /// then unhighlight the old tile before highlighting the new one.
        /// </summary>
        void SelectElectricRadiators(object sender, System.EventArgs e)
        {
            if (IsDisabled(HeatingTypeEnum.HEATING_ELECTRIC_RADIATORS))
            {
                return;
            }

            // A repeat tap would otherwise restore this tile and then highlight it again for no
            // change.
            if(_selectedElement == HeatingTypeEnum.HEATING_ELECTRIC_RADIATORS){
                return;
            }

            // Must run before SetSelectedElement, which overwrites _selectedElement, the field
            // DeSelectAll uses to find the old tile.
            DeSelectAll();
            SetSelectedElement(HeatingTypeEnum.HEATING_ELECTRIC_RADIATORS);
        }

        void SelectHeatingCables(object sender, System.EventArgs e)
        {
            if (IsDisabled(HeatingTypeEnum.HEATING_CABLES))
            {
                return;
            }

            if (_selectedElement == HeatingTypeEnum.HEATING_CABLES)
            {
                return;
            }

            DeSelectAll();
            SetSelectedElement(HeatingTypeEnum.HEATING_CABLES);
        }

        void SelectDistrictHeating(object sender, System.EventArgs e)
        {
            if (IsDisabled(HeatingTypeEnum.DISTRICT_HEATING))
            {
                return;
            }

            if (_selectedElement == HeatingTypeEnum.DISTRICT_HEATING)
            {
                return;
            }

            DeSelectAll();
            SetSelectedElement(HeatingTypeEnum.DISTRICT_HEATING);
        }

        void SelectHeatPump(object sender, System.EventArgs e)
        {
            if (IsDisabled(HeatingTypeEnum.HEAT_PUMP))
            {
                return;
            }

            if (_selectedElement == HeatingTypeEnum.HEAT_PUMP)
            {
                return;
            }

            DeSelectAll();
            SetSelectedElement(HeatingTypeEnum.HEAT_PUMP);
        }


        void SelectWoodBurningStove(object sender, System.EventArgs e)
        {
            if (IsDisabled(HeatingTypeEnum.WOOD_BURNING_STOVE))
            {
                return;
            }

            if (_selectedElement == HeatingTypeEnum.WOOD_BURNING_STOVE)
            {
                return;
            }

            DeSelectAll();
            SetSelectedElement(HeatingTypeEnum.WOOD_BURNING_STOVE);
        }

        void SelectGasFireplace(object sender, System.EventArgs e)
        {
            if (IsDisabled(HeatingTypeEnum.GAS_FIREPLACE))
            {
                return;
            }

            if (_selectedElement == HeatingTypeEnum.GAS_FIREPLACE)
            {
                return;
            }

            DeSelectAll();
            SetSelectedElement(HeatingTypeEnum.GAS_FIREPLACE);
        }

        void SelectPelletStove(object sender, System.EventArgs e)
        {
            if (IsDisabled(HeatingTypeEnum.PELLET_STOVE))
            {
                return;
            }

            if (_selectedElement == HeatingTypeEnum.PELLET_STOVE)
            {
                return;
            }

            DeSelectAll();
            SetSelectedElement(HeatingTypeEnum.PELLET_STOVE);
        }

        void SelectOilFurnaces(object sender, System.EventArgs e)
        {
            if (IsDisabled(HeatingTypeEnum.OIL_FURNACES))
            {
                return;
            }

            if (_selectedElement == HeatingTypeEnum.OIL_FURNACES)
            {
                return;
            }

            DeSelectAll();
            SetSelectedElement(HeatingTypeEnum.OIL_FURNACES);
        }
    }
}
