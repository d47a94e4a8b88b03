using Dinghy.Models;
using Dinghy.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Forms;

namespace Dinghy.Pages.Profile
{
    public partial class MyHouse : BaseContentPage
    {

        /// <summary>
        /// Maps each choice of every profile enum to its display label. Boxed enums of different
        /// types compare unequal, so each enum can have its own None key. A repeated key throws
        /// while the type initializes. The labels are read once, so a later culture change does not
        /// update them. Each None shows as an empty label.
        /// </summary>
        private static readonly Dictionary<Enum, string> _translateDictionary = new Dictionary<Enum, string>
        {
            { HousingTypeEnum.None, "" },
            { HousingTypeEnum.House, Resx.AppResources.House},
            { HousingTypeEnum.Townhouse, Resx.AppResources.Townhouse },
            { HousingTypeEnum.Apartment, Resx.AppResources.Apartment },
            { HousingTypeEnum.Cabin, Resx.AppResources.Cabin },

            { HousingSizeEnum.None, ""},
            { HousingSizeEnum.Sqm0_40, "0-40 m2"},
            { HousingSizeEnum.Sqm40_80, "41-80 m2"},
            { HousingSizeEnum.Sqm80_100, "81-100 m2"},
            { HousingSizeEnum.Sqm100Plus, "100+ m2"},

            { HeatingTypeEnum.None, "" },
            { HeatingTypeEnum.ElectricRadiators, Resx.AppResources.ElectricRadiators},
            { HeatingTypeEnum.HeatingCables, Resx.AppResources.HeatingCables},
            { HeatingTypeEnum.DistrictHeating, Resx.AppResources.DistrictHeating},
            { HeatingTypeEnum.HeatPump, Resx.AppResources.HeatPump},
            { HeatingTypeEnum.WoodStove, Resx.AppResources.WoodStove},
            { HeatingTypeEnum.GasFireplace, Resx.AppResources.GasFireplace},
            { HeatingTypeEnum.PelletStove, Resx.AppResources.PelletStove},
            { HeatingTypeEnum.OilFurnaces, Resx.AppResources.OilFurnaces},

            { CookingTypeEnum.None, "" },
            { CookingTypeEnum.Power, Resx.AppResources.Power},
            { CookingTypeEnum.Gas, Resx.AppResources.Gas},

            { YesNoEnum.None, ""},
            { YesNoEnum.Yes, Resx.AppResources.Yes},
            { YesNoEnum.No, Resx.AppResources.No},
        };

	}
}
