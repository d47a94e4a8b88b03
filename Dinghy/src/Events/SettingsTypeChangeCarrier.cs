/*
 * Event arguments for a settings change. The base class carries which setting type changed and the
 * chosen enum value, both read-only. The subclass adds a HeatingOptions object.
 */
using System;
using Dinghy.Models;
using Dinghy.Models.Enums;

namespace Dinghy.Events {
    public class SettingsTypeChangeCarrier : EventArgs {
        /// <summary>
        /// Typed as System.Enum so any enum value fits; receivers have to cast it back to the
        /// concrete enum.
        /// </summary>
        public System.Enum Chosen { get; }
        public TypeSettingEnum TypeSetting { get; }

        public SettingsTypeChangeCarrier(TypeSettingEnum type, System.Enum chosen) {
            this.Chosen = chosen;
            TypeSetting = type;
        }
    }

    public class SettingsTypeChangeCarrierMultipleChoice : SettingsTypeChangeCarrier {
        public HeatingOptions HeatingOptions { get; }

        public SettingsTypeChangeCarrierMultipleChoice(TypeSettingEnum type, System.Enum chosen, HeatingOptions heatingOptions) : base(type, chosen) {
            HeatingOptions = heatingOptions;
        }
    }
}
