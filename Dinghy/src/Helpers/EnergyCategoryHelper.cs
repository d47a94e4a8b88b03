/*
 * Maps the energy category keys heating, water_heating, appliances, lighting and other to icon
 * names, localized names and descriptions, and filters category arrays down to named entries other
 * than "other". Each lookup falls back to a default for unknown keys.
 */
using System.Collections.Generic;
using System.Linq;
using Dinghy.Common;
using Dinghy.Enums;
using Dinghy.Models;
using Dinghy.Pages.Breakdown;
using Dinghy.Resx;
using Xamarin.Forms;

namespace Dinghy.Helpers
{
    public class EnergyCategoryHelper
    {
        const string DefaultIcon = "icn_usage_other";
        /// <summary>
        /// Keys are matched case-sensitively; "other" maps to the same icon as DefaultIcon.
        /// </summary>
        public static Dictionary<string, string> IconToUse = new Dictionary<string, string>
        {
            {"heating", "icn_usage_heating"},
            {"water_heating", "icn_usage_water"},
            {"appliances", "icn_usage_laundry"},
            {"lighting", "icn_usage_lights"},
            {"other", "icn_usage_other"}
        };

        public static List<EnergyCategory> GetValidCategoriesExceptOther(EnergyCategory[] energyCategories)
        {
            // Entries with a null Category are dropped as well as "other"; the array order is
            // kept.
            return energyCategories.Where(c => c.Category != null && c.Category != "other").ToList();
        }

        public static string GetIcon(string category)
        {
            string icon;
            // A null category throws here, since Dictionary does not accept null keys.
            if (IconToUse.TryGetValue(category, out icon))
                return icon;

            return DefaultIcon;
        }
        public static string getBreakdownDescription(string categoryKey)
        {
            switch (categoryKey)
            {
                case "heating":
                    return AppResources.HeatingDescription;
                case "water_heating":
                    return AppResources.WaterHeatingDescription;
                case "appliances":
                    return AppResources.AppliancesDescription;
                case "lighting":
                    return AppResources.LightingDescription;
                case "other":
                    return AppResources.OtherDescription;
                default:
                    // Unknown keys, including differently cased ones, get the localized
                    // NoDescriptionAvailable text.
                    return AppResources.NoDescriptionAvailable;
            }
        }

        public static string getBreakdownName(string categoryKey) {
            switch (categoryKey)
            {
                case "heating":
                    return AppResources.Heating;
                case "water_heating":
                    return AppResources.WaterHeating;
                case "appliances":
                    return AppResources.Appliances;
                case "lighting":
                    return AppResources.Lighting;
                case "other":
                    return AppResources.Other;
                default:
                    // Unlike getBreakdownDescription, this fallback is a fixed English string
                    // rather than a resource.
                    return "No breakdown name available";
            }
        }
    }
}
