/*
 * Shows eight heating types as a multiple-choice panel and keeps a HeatingOptions value in step
 * with what is on screen. Each option is a pair of named elements from the XAML markup: a
 * container and its label. Each pair is shown in either a selected style (white background,
 * ChooserText label) or an unselected style (TransparentBlue background, white label). Assigning
 * HeatingOptions first resets every pair to unselected, then highlights those whose flags are
 * true. After that, each Select handler flips one flag and restyles only its own pair.
 * GetSelectedHeatingOptions and the property getter both read back the stored field.
 */
using System;
using Dinghy.Models;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace Dinghy.Pages.Partials
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HousingHeatingMultipleChoice : StackLayout
    {
        /// <summary>
        /// Starts as a fresh HeatingOptions, so the handlers have flags to toggle even if the
        /// property is never assigned. Until the setter runs, the colors are whatever the markup
        /// declares.
        /// </summary>
        HeatingOptions _heatingOptions = new HeatingOptions();

        public HousingHeatingMultipleChoice()
        {
            // The binding context is this control itself, so bindings in the markup resolve
            // against its own properties, such as HeatingOptions.
            BindingContext = this;
            InitializeComponent();
        }

        /// <summary>
        /// The setter does not just store the value. It goes through SetAllSelectedElements, so the
        /// colors are redrawn to match the new flags.
        /// </summary>
        public HeatingOptions HeatingOptions
        {
            get
            {
                return _heatingOptions;
            }
            set
            {
                SetAllSelectedElements(value);
            }
        }

        /// <summary>
        /// Returns the same stored field as the HeatingOptions getter.
        /// </summary>
        public HeatingOptions GetSelectedHeatingOptions()
        {
            return _heatingOptions;
        }

        /// <summary>
        /// The order matters: reset everything, then highlight the flagged entries. Without the
        /// reset, entries selected under an earlier value would stay highlighted. For example, if
        /// the earlier value had HeatPump and the new one has only PelletStove, the reset clears
        /// HeatPump and the PelletStove check then highlights PelletStove.
        /// </summary>
        void SetAllSelectedElements(HeatingOptions options)
        {
            // Stored before any recoloring, so the handlers toggle the new value from here on.
            _heatingOptions = options;

            DeselectAllElements();

            if (options.ElectricRadiators)
                SetSelectedElement(HeatingTypeEnum.ElectricRadiators);
            if (options.HeatingCables)
                SetSelectedElement(HeatingTypeEnum.HeatingCables);
            if (options.DistrictHeating)
                SetSelectedElement(HeatingTypeEnum.DistrictHeating);

            // The flags are checked independently, so any mix of the eight can be selected at
            // once; this is multiple choice, not a single pick.
            if (options.HeatPump)
                SetSelectedElement(HeatingTypeEnum.HeatPump);
            if (options.WoodBurningStove)
                SetSelectedElement(HeatingTypeEnum.WoodBurningStove);
            if (options.GasFireplace)
                SetSelectedElement(HeatingTypeEnum.GasFireplace);
            if (options.PelletStove)
                SetSelectedElement(HeatingTypeEnum.PelletStove);
            if (options.OilFurnaces)
                SetSelectedElement(HeatingTypeEnum.OilFurnaces);
        }

        /// <summary>
        /// Sets every pair to the unselected style before a new set of flags is applied.
        /// </summary>
        void DeselectAllElements()
        {
            // Enum.GetValues walks every member of HeatingTypeEnum. A member with no matching case
            // in DeselectElement falls through the switch and changes nothing.
            foreach (HeatingTypeEnum value in Enum.GetValues(typeof(HeatingTypeEnum)))
            {
                DeselectElement(value);
            }
        }

        /// <summary>
        /// Applies the selected style to one pair. Its switch must name the same elements as the
        /// one in DeselectElement, or an entry could be highlighted but never cleared.
        /// </summary>
        void SetSelectedElement(HeatingTypeEnum element)
        {
            // An enum value with no case here leaves the screen unchanged, with no error.
            switch (element)
            {
                case HeatingTypeEnum.ElectricRadiators:
                    {
                        ElectricRadiators.BackgroundColor = Color.White;
                        ElectricRadiatorsLabel.TextColor = DinghyColors.ChooserText;
                        break;
                    }
                case HeatingTypeEnum.HeatingCables:
                    {
                        HeatingCables.BackgroundColor = Color.White;
                        HeatingCablesLabel.TextColor = DinghyColors.ChooserText;
                        break;
                    }
                case HeatingTypeEnum.DistrictHeating:
                    {
                        DistrictHeating.BackgroundColor = Color.White;
                        DistrictHeatingLabel.TextColor = DinghyColors.ChooserText;
                        break;
                    }
                case HeatingTypeEnum.HeatPump:
                    {
                        HeatPump.BackgroundColor = Color.White;
                        HeatPumpLabel.TextColor = DinghyColors.ChooserText;
                        break;
                    }
                case HeatingTypeEnum.WoodBurningStove:
                    {
                        WoodBurningStove.BackgroundColor = Color.White;
                        WoodBurningStoveLabel.TextColor = DinghyColors.ChooserText;
                        break;
                    }
                case HeatingTypeEnum.GasFireplace:
                    {
                        GasFireplace.BackgroundColor = Color.White;
                        GasFireplaceLabel.TextColor = DinghyColors.ChooserText;
                        break;
                    }
                case HeatingTypeEnum.PelletStove:
                    {
                        PelletStove.BackgroundColor = Color.White;
                        PelletStoveLabel.TextColor = DinghyColors.ChooserText;
                        break;
                    }
                case HeatingTypeEnum.OilFurnaces:
                    {
                        OilFurnaces.BackgroundColor = Color.White;
                        OilFurnacesLabel.TextColor = DinghyColors.ChooserText;
                        break;
                    }
            }
        }

        /// <summary>
        /// Applies the unselected style to one pair, the exact reverse of SetSelectedElement. Both
        /// background and label color change, so the label stays readable against each background.
        /// </summary>
        void DeselectElement(HeatingTypeEnum element)
        {
            switch (element)
            {
                case HeatingTypeEnum.ElectricRadiators:
                    {
                        ElectricRadiators.BackgroundColor = DinghyColors.TransparentBlue;
                        ElectricRadiatorsLabel.TextColor = Color.White;
                        break;
                    }
                case HeatingTypeEnum.HeatingCables:
                    {
                        HeatingCables.BackgroundColor = DinghyColors.TransparentBlue;
                        HeatingCablesLabel.TextColor = Color.White;
                        break;
                    }
                case HeatingTypeEnum.DistrictHeating:
                    {
                        DistrictHeating.BackgroundColor = DinghyColors.TransparentBlue;
                        DistrictHeatingLabel.TextColor = Color.White;
                        break;
                    }
                case HeatingTypeEnum.HeatPump:
                    {
                        HeatPump.BackgroundColor = DinghyColors.TransparentBlue;
                        HeatPumpLabel.TextColor = Color.White;
                        break;
                    }
                case HeatingTypeEnum.WoodBurningStove:
                    {
                        WoodBurningStove.BackgroundColor = DinghyColors.TransparentBlue;
                        WoodBurningStoveLabel.TextColor = Color.White;
                        break;
                    }
                case HeatingTypeEnum.GasFireplace:
                    {
                        GasFireplace.BackgroundColor = DinghyColors.TransparentBlue;
                        GasFireplaceLabel.TextColor = Color.White;
                        break;
                    }
                case HeatingTypeEnum.PelletStove:
                    {
                        PelletStove.BackgroundColor = DinghyColors.TransparentBlue;
                        PelletStoveLabel.TextColor = Color.White;
                        break;
                    }
                case HeatingTypeEnum.OilFurnaces:
                    {
                        OilFurnaces.BackgroundColor = DinghyColors.TransparentBlue;
                        OilFurnacesLabel.TextColor = Color.White;
                        break;
                    }
            }
        }


        /// <summary>
        /// Handler with the standard sender/EventArgs signature; neither argument is used. The
        /// current flag decides the direction: if it is true, the pair is cleared and the flag set
        /// false; otherwise the pair is highlighted and the flag set true. Repeated calls therefore
        /// alternate.
        /// </summary>
        void SelectElectricRadiators(object sender, EventArgs e)
        {
            if (_heatingOptions.ElectricRadiators)
            {
                DeselectElement(HeatingTypeEnum.ElectricRadiators);
                _heatingOptions.ElectricRadiators = false;
            }
            else
            {
                SetSelectedElement(HeatingTypeEnum.ElectricRadiators);
                _heatingOptions.ElectricRadiators = true;
            }
        }

        /// <summary>
        /// Same toggle pattern as SelectElectricRadiators, for the HeatingCables flag and its pair.
        /// </summary>
        void SelectHeatingCables(object sender, EventArgs e)
        {
            if (_heatingOptions.HeatingCables)
            {
                DeselectElement(HeatingTypeEnum.HeatingCables);
                _heatingOptions.HeatingCables = false;
            }
            else
            {
                SetSelectedElement(HeatingTypeEnum.HeatingCables);
                _heatingOptions.HeatingCables = true;
            }
        }

        /// <summary>
        /// Same toggle pattern, for the DistrictHeating flag and its pair.
        /// </summary>
        void SelectDistrictHeating(object sender, EventArgs e)
        {
            if (_heatingOptions.DistrictHeating)
            {
                DeselectElement(HeatingTypeEnum.DistrictHeating);
                _heatingOptions.DistrictHeating = false;
            }
            else
            {
                SetSelectedElement(HeatingTypeEnum.DistrictHeating);
                _heatingOptions.DistrictHeating = true;
            }
        }

        /// <summary>
        /// Same toggle pattern, for the HeatPump flag and its pair.
        /// </summary>
        void SelectHeatPump(object sender, EventArgs e)
        {
            if (_heatingOptions.HeatPump)
            {
                DeselectElement(HeatingTypeEnum.HeatPump);
                _heatingOptions.HeatPump = false;
            }
            else
            {
                SetSelectedElement(HeatingTypeEnum.HeatPump);
                _heatingOptions.HeatPump = true;
            }
        }

        /// <summary>
        /// Same toggle pattern, for the WoodBurningStove flag and its pair.
        /// </summary>
        void SelectWoodBurningStove(object sender, EventArgs e)
        {
            if (_heatingOptions.WoodBurningStove)
            {
                DeselectElement(HeatingTypeEnum.WoodBurningStove);
                _heatingOptions.WoodBurningStove = false;
            }
            else
            {
                SetSelectedElement(HeatingTypeEnum.WoodBurningStove);
                _heatingOptions.WoodBurningStove = true;
            }
        }

        /// <summary>
        /// Same toggle pattern, for the GasFireplace flag and its pair.
        /// </summary>
        void SelectGasFireplace(object sender, EventArgs e)
        {
            if (_heatingOptions.GasFireplace)
            {
                DeselectElement(HeatingTypeEnum.GasFireplace);
                _heatingOptions.GasFireplace = false;
            }
            else
            {
                SetSelectedElement(HeatingTypeEnum.GasFireplace);
                _heatingOptions.GasFireplace = true;
            }
        }

        /// <summary>
        /// Same toggle pattern, for the PelletStove flag and its pair.
        /// </summary>
        void SelectPelletStove(object sender, EventArgs e)
        {
            if (_heatingOptions.PelletStove)
            {
                DeselectElement(HeatingTypeEnum.PelletStove);
                _heatingOptions.PelletStove = false;
            }
            else
            {
                SetSelectedElement(HeatingTypeEnum.PelletStove);
                _heatingOptions.PelletStove = true;
            }
        }

        /// <summary>
        /// Same toggle pattern, for the OilFurnaces flag and its pair. The flag written here is
        /// what later reads of HeatingOptions see.
        /// </summary>
        void SelectOilFurnaces(object sender, EventArgs e)
        {
            if (_heatingOptions.OilFurnaces)
            {
                DeselectElement(HeatingTypeEnum.OilFurnaces);
                _heatingOptions.OilFurnaces = false;
            }
            else
            {
                SetSelectedElement(HeatingTypeEnum.OilFurnaces);
                // The flag is set after the restyle, so the style and the flag agree once the
                // handler returns.
                _heatingOptions.OilFurnaces = true;
            }
        }
    }
}
