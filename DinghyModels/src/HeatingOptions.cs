/*
 * Holds one independent flag per heating source, so several sources may be chosen at once, plus a
 * helper that reports whether any flag is set.
 */
namespace Dinghy.Models
{
    public class HeatingOptions
    {
        public bool ElectricRadiators { get; set; }

        public bool HeatingCables { get; set; }

        public bool DistrictHeating { get; set; }

        public bool HeatPump { get; set; }

        public bool WoodBurningStove { get; set; }

        public bool GasFireplace { get; set; }

        public bool PelletStove { get; set; }

        public bool OilFurnaces { get; set; }

        /// <summary>
        /// The OR short-circuits, returning true as soon as any flag is true; a freshly created
        /// instance returns false.
        /// </summary>
        public bool AtLeastOneIsSelected()
        {
            return (ElectricRadiators || HeatingCables || DistrictHeating || HeatPump || WoodBurningStove || GasFireplace || PelletStove || OilFurnaces);
        }
    }
}
