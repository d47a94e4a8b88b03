/*
 * Presents eight heating-type tiles, greys out the ones a HeatingOptions value marks false, and
 * tracks one highlighted choice. Options arrive through the constructor or the HeatingOptions
 * setter, and both reach DisableOptionsThatAreNotChosen. That method rebuilds _optionsDict and
 * greys each false entry through DisableElement. Each tap handler asks IsDisabled and ignores a
 * repeat tap on the current tile. It then calls DeSelectAll to restore the previous tile before
 * SetSelectedElement highlights the new one and records it in _selectedElement. The order matters:
 * DeSelectAll reads _selectedElement, so recording the new value first would leave the old tile
 * highlighted.
 */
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
        /// The tile currently highlighted, which DeSelectAll uses to find the tile to restore.
        /// Before any selection it holds the enum's default value, which both the getter and
        /// GetSelectedElement return.
        /// </summary>
        private HeatingTypeEnum _selectedElement;
        /// <summary>
        /// Maps each heating type to whether it may be chosen. It stays null until options are
        /// supplied, and IsDisabled treats null as every tile being enabled.
        /// </summary>
        private Dictionary<HeatingTypeEnum, bool> _optionsDict;

        /// <summary>
        /// Leaves _optionsDict null, so every tile accepts taps until HeatingOptions is assigned.
        /// </summary>
        public HousingHeating()
        {
            InitializeComponent();
          

        }

        public HousingHeating(HeatingOptions options)
        {
            InitializeComponent();

            // Runs after InitializeComponent because DisableElement writes to the named XAML
            // elements that it creates.
            DisableOptionsThatAreNotChosen(options);
           
        }

        /// <summary>
        /// Unlike a tap, setting this highlights the tile without checking IsDisabled. The
        /// previously highlighted tile is restored first.
        /// </summary>
        public HeatingTypeEnum SelectedHeating
        {
            get { return _selectedElement; }
            // Setting the value that is already selected still runs both steps, whereas the tap
            // handlers return early in that case.
            set { DeSelectAll(); SetSelectedElement(value); }
        }

        /// <summary>
        /// Returns the same field as the SelectedHeating getter.
        /// </summary>
        public HeatingTypeEnum GetSelectedElement()
        {
            return _selectedElement;
        }

        /// <summary>
        /// Write-only. Assigning it after construction has the same effect as passing the options
        /// to the second constructor.
        /// </summary>
        public HeatingOptions HeatingOptions
        {
            set{
                SetOptionsDictionary(value);
                DisableOptionsThatAreNotChosen(value);
            }
        }

        /// <summary>
        /// Rebuilt from scratch on each call. Empty is always false, so it reads as disabled and is
        /// sent to DisableElement, whose switch has no case for it.
        /// </summary>
        private void SetOptionsDictionary(HeatingOptions heating){
            // Example: with only HeatPump true, HeatPump maps to true, and the other seven types
            // plus Empty map to false, so IsDisabled refuses taps on those seven.
            _optionsDict = new Dictionary<HeatingTypeEnum, bool>
            {
                {HeatingTypeEnum.Empty, false},
                {HeatingTypeEnum.ElectricRadiators, heating.ElectricRadiators},
                {HeatingTypeEnum.HeatingCables, heating.HeatingCables},
                {HeatingTypeEnum.DistrictHeating, heating.DistrictHeating},
                {HeatingTypeEnum.HeatPump, heating.HeatPump},
                {HeatingTypeEnum.WoodBurningStove, heating.WoodBurningStove},
                {HeatingTypeEnum.GasFireplace, heating.GasFireplace},
                {HeatingTypeEnum.PelletStove, heating.PelletStove},
                {HeatingTypeEnum.OilFurnaces, heating.OilFurnaces},
            };
        }
        
        /// <summary>
        /// This method is public and replaces _optionsDict as a side effect, so any later tap is
        /// checked against these options only.
        /// </summary>
        public void DisableOptionsThatAreNotChosen(HeatingOptions heating){

            SetOptionsDictionary(heating);

            foreach(var ele in _optionsDict){
                // Only false entries are styled. A tile greyed by an earlier call stays grey even
                // if these options mark it true, because nothing here restores the normal style.
                if(ele.Value == false){
                    DisableElement(ele.Key);
                }           
            }
        }

        private bool IsDisabled(HeatingTypeEnum option){
            // No options yet means nothing is disabled.
            if(_optionsDict == null){
                return false;
            }

            // The indexer throws if the key is absent. Every tap handler passes one of the eight
            // keys that SetOptionsDictionary always adds.
            return !_optionsDict[option];
        }

        /// <summary>
        /// Greys a tile with a light grey background, 0.7 opacity and a grey label. It does not
        /// change _selectedElement, so a highlighted tile that becomes disabled stays recorded as
        /// selected.
        /// </summary>
        private void DisableElement(HeatingTypeEnum heatingType){
            switch (heatingType){
                case HeatingTypeEnum.ElectricRadiators:
                    ElectricRadiators.BackgroundColor = Color.LightGray;
                    ElectricRadiators.Opacity = 0.7;
                    ElectricRadiatorsLabel.TextColor = Color.Gray;
                    break;
                case HeatingTypeEnum.HeatingCables:
                    HeatingCables.BackgroundColor = Color.LightGray;
                    HeatingCables.Opacity = 0.7;
                    HeatingCablesLabel.TextColor = Color.Gray;
                    break;
                case HeatingTypeEnum.DistrictHeating:
                    DistrictHeating.BackgroundColor = Color.LightGray;
                    DistrictHeating.Opacity = 0.7;
                    DistrictHeatingLabel.TextColor = Color.Gray;
                    break;
                case HeatingTypeEnum.HeatPump:
                    HeatPump.BackgroundColor = Color.LightGray;
                    HeatPump.Opacity = 0.7;
                    HeatPumpLabel.TextColor = Color.Gray;
                    break;
                case HeatingTypeEnum.WoodBurningStove:
                    WoodBurningStove.BackgroundColor = Color.LightGray;
                    WoodBurningStove.Opacity = 0.7;
                    WoodBurningStoveLabel.TextColor = Color.Gray;
                    break;
                case HeatingTypeEnum.GasFireplace:
                    GasFireplace.BackgroundColor = Color.LightGray;
                    GasFireplace.Opacity = 0.7;
                    GasFireplaceLabel.TextColor = Color.Gray;
                    break;
                case HeatingTypeEnum.PelletStove:
                    PelletStove.BackgroundColor = Color.LightGray;
                    PelletStove.Opacity = 0.7;
                    PelletStoveLabel.TextColor = Color.Gray;
                    break;
                case HeatingTypeEnum.OilFurnaces:
                    OilFurnaces.BackgroundColor = Color.LightGray;
                    OilFurnaces.Opacity = 0.7;
                    OilFurnacesLabel.TextColor = Color.Gray;
                    break;
            }
        }

        /// <summary>
        /// Sets opacity back to 1, so a tile selected through SelectedHeating loses any dimming
        /// from DisableElement. Values with no case, such as Empty, change no tile but are still
        /// stored.
        /// </summary>
        private void SetSelectedElement(HeatingTypeEnum heatingType)
        {

            // Each case sets the same three properties that DisableElement sets, so the highlight
            // fully replaces any grey style.
            switch (heatingType)
            {
                case HeatingTypeEnum.ElectricRadiators:
                    
                    ElectricRadiators.BackgroundColor = Color.White;
                    ElectricRadiators.Opacity = 1;
                    ElectricRadiatorsLabel.TextColor = DinghyColors.ChooserText;
                    break;
                case HeatingTypeEnum.HeatingCables:
                    HeatingCables.BackgroundColor = Color.White;
                    HeatingCables.Opacity = 1;
                    HeatingCablesLabel.TextColor = DinghyColors.ChooserText;
                    break;
                case HeatingTypeEnum.DistrictHeating:
                    DistrictHeating.BackgroundColor = Color.White;
                    DistrictHeating.Opacity = 1;
                    DistrictHeatingLabel.TextColor = DinghyColors.ChooserText;
                    break;
                case HeatingTypeEnum.HeatPump:
                    HeatPump.BackgroundColor = Color.White;
                    HeatPump.Opacity = 1;
                    HeatPumpLabel.TextColor = DinghyColors.ChooserText;
                    break;
                case HeatingTypeEnum.WoodBurningStove:
                    WoodBurningStove.BackgroundColor = Color.White;
                    WoodBurningStove.Opacity = 1;
                    WoodBurningStoveLabel.TextColor = DinghyColors.ChooserText;
                    break;
                case HeatingTypeEnum.GasFireplace:
                    GasFireplace.BackgroundColor = Color.White;
                    GasFireplace.Opacity = 1;
                    GasFireplaceLabel.TextColor = DinghyColors.ChooserText;

                    break;
                case HeatingTypeEnum.PelletStove:
                    PelletStove.BackgroundColor = Color.White;
                    PelletStove.Opacity = 1;
                    PelletStoveLabel.TextColor = DinghyColors.ChooserText;
                    break;
                case HeatingTypeEnum.OilFurnaces:
                    OilFurnaces.BackgroundColor = Color.White;
                    OilFurnaces.Opacity = 1;
                    OilFurnacesLabel.TextColor = DinghyColors.ChooserText;
                    break;
            }

            // DeSelectAll reads this value on the next change to find the tile to restore.
            _selectedElement = heatingType;
        }

        /// <summary>
        /// Restores only the single tile recorded in _selectedElement to the unselected style,
        /// transparent blue with a white label, rather than resetting all eight tiles.
        /// </summary>
        private void DeSelectAll()
        {
            // Opacity is left as it is. A tile that was dimmed, then highlighted through
            // SelectedHeating, keeps opacity 1 after losing the highlight and no longer looks
            // grey.
            switch (_selectedElement)
            {
                case HeatingTypeEnum.ElectricRadiators:
                    ElectricRadiators.BackgroundColor = DinghyColors.TransparentBlue;
                    ElectricRadiatorsLabel.TextColor = Color.White;
                    break;
                case HeatingTypeEnum.HeatingCables:
                    HeatingCables.BackgroundColor = DinghyColors.TransparentBlue;
                    HeatingCablesLabel.TextColor = Color.White;
                    break;
                case HeatingTypeEnum.DistrictHeating:
                    DistrictHeating.BackgroundColor = DinghyColors.TransparentBlue;
                    DistrictHeatingLabel.TextColor = Color.White;
                    break;
                case HeatingTypeEnum.HeatPump:
                    HeatPump.BackgroundColor = DinghyColors.TransparentBlue;
                    HeatPumpLabel.TextColor = Color.White;
                    break;
                case HeatingTypeEnum.WoodBurningStove:
                    WoodBurningStove.BackgroundColor = DinghyColors.TransparentBlue;
                    WoodBurningStoveLabel.TextColor = Color.White;
                    break;
                case HeatingTypeEnum.GasFireplace:
                    GasFireplace.BackgroundColor = DinghyColors.TransparentBlue;
                    GasFireplaceLabel.TextColor = Color.White;
                    break;
                case HeatingTypeEnum.PelletStove:
                    PelletStove.BackgroundColor = DinghyColors.TransparentBlue;
                    PelletStoveLabel.TextColor = Color.White;
                    break;
                case HeatingTypeEnum.OilFurnaces:
                    OilFurnaces.BackgroundColor = DinghyColors.TransparentBlue;
                    OilFurnacesLabel.TextColor = Color.White;
                    break;
            }
        }

        /// <summary>
        /// Each of the eight tap handlers follows the same three steps for its own type: disabled
        /// check, repeat-tap check, then restore and highlight.
        /// </summary>
        void SelectElectricRadiators(object sender, System.EventArgs e)
        {
            // A tap on a disabled tile is ignored, and the previous selection stays highlighted.
            if (IsDisabled(HeatingTypeEnum.ElectricRadiators))
            {
                return;
            }

            // A repeat tap on the current tile returns before DeSelectAll, so the tile is not
            // restyled.
            if(_selectedElement == HeatingTypeEnum.ElectricRadiators){
                return;
            }

            // Example: with HeatPump selected, DeSelectAll turns HeatPump back to transparent blue
            // with a white label, then ElectricRadiators becomes white at opacity 1.
            DeSelectAll();
            SetSelectedElement(HeatingTypeEnum.ElectricRadiators);
        }

        /// <summary>
        /// Uses the same guard order as the handler above. Tapping HeatingCables while it is
        /// disabled leaves _selectedElement unchanged.
        /// </summary>
        void SelectHeatingCables(object sender, System.EventArgs e)
        {
            if (IsDisabled(HeatingTypeEnum.HeatingCables))
            {
                return;
            }

            if (_selectedElement == HeatingTypeEnum.HeatingCables)
            {
                return;
            }

            DeSelectAll();
            SetSelectedElement(HeatingTypeEnum.HeatingCables);
        }

        /// <summary>
        /// If no options were ever supplied, IsDisabled returns false here and DistrictHeating can
        /// be chosen.
        /// </summary>
        void SelectDistrictHeating(object sender, System.EventArgs e)
        {
            if (IsDisabled(HeatingTypeEnum.DistrictHeating))
            {
                return;
            }

            if (_selectedElement == HeatingTypeEnum.DistrictHeating)
            {
                return;
            }

            DeSelectAll();
            SetSelectedElement(HeatingTypeEnum.DistrictHeating);
        }

        void SelectHeatPump(object sender, System.EventArgs e)
        {
            if (IsDisabled(HeatingTypeEnum.HeatPump))
            {
                return;
            }

            if (_selectedElement == HeatingTypeEnum.HeatPump)
            {
                return;
            }

            DeSelectAll();
            SetSelectedElement(HeatingTypeEnum.HeatPump);
        }


        /// <summary>
        /// The same pattern applies to WoodBurningStove. Only the enum value and the two element
        /// names differ.
        /// </summary>
        void SelectWoodBurningStove(object sender, System.EventArgs e)
        {
            if (IsDisabled(HeatingTypeEnum.WoodBurningStove))
            {
                return;
            }

            if (_selectedElement == HeatingTypeEnum.WoodBurningStove)
            {
                return;
            }

            DeSelectAll();
            SetSelectedElement(HeatingTypeEnum.WoodBurningStove);
        }

        void SelectGasFireplace(object sender, System.EventArgs e)
        {
            if (IsDisabled(HeatingTypeEnum.GasFireplace))
            {
                return;
            }

            if (_selectedElement == HeatingTypeEnum.GasFireplace)
            {
                return;
            }

            DeSelectAll();
            SetSelectedElement(HeatingTypeEnum.GasFireplace);
        }

        void SelectPelletStove(object sender, System.EventArgs e)
        {
            if (IsDisabled(HeatingTypeEnum.PelletStove))
            {
                return;
            }

            if (_selectedElement == HeatingTypeEnum.PelletStove)
            {
                return;
            }

            DeSelectAll();
            SetSelectedElement(HeatingTypeEnum.PelletStove);
        }

        /// <summary>
        /// Unlike the SelectedHeating setter, this handler refuses a disabled OilFurnaces tile.
        /// </summary>
        void SelectOilFurnaces(object sender, System.EventArgs e)
        {
            if (IsDisabled(HeatingTypeEnum.OilFurnaces))
            {
                return;
            }

            if (_selectedElement == HeatingTypeEnum.OilFurnaces)
            {
                return;
            }

            DeSelectAll();
            SetSelectedElement(HeatingTypeEnum.OilFurnaces);
        }
    }
}
