/*
 * Edits one housing setting per showing, through state that the most recent Show leaves behind.
 * Each ...Opened method builds the matching partial view and passes it to Show with the setting
 * type and delegates that read the choice back. Show stores them and replaces the content with the
 * partial and an OK button. Save reads the choice through those delegates, raises OnSaved and
 * removes the popup from the popup stack. Pushing the popup onto that stack is left to the caller.
 */
using System;
using Dinghy.Events;
using Dinghy.Models;
using Dinghy.Models.Enums;
using Dinghy.Pages.Partials;
using Dinghy.Resx;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Dinghy.Pages.Profile.Popup
{
    /// <summary>
    /// One popup for every housing setting of MyHouse. Each ...Opened call shows a fresh housing
    /// partial preset to the current value; Save raises OnSaved with a SettingsTypeChangeCarrier
    /// (SettingsTypeChangeCarrierMultipleChoice for the heating options) and closes the popup.
    /// </summary>
    public class SettingsPopup : PopupPage
    {
        public event EventHandler OnSaved;

        /// <summary>
        /// Show writes these three fields and Save reads them. Calling a second ...Opened before
        /// Save overwrites them, so only the last partial shown can be saved.
        /// </summary>
        private TypeSettingEnum _type;
        /// <summary>
        /// The choice is read when Save runs, not at open time, so it reflects the user's taps.
        /// </summary>
        private Func<Enum> _chosen;
        /// <summary>
        /// Only the heating options set this. Whether it is null decides which carrier Save raises.
        /// </summary>
        private Func<HeatingOptions> _options;

        public SettingsPopup()
        {
            BackgroundColor = Color.FromHex("#C0000000");
            Animation = new ScaleAnimation { ScaleIn = 1.2, ScaleOut = 0.8, DurationIn = 400, DurationOut = 300, EasingIn = Easing.SinOut, EasingOut = Easing.SinIn, HasBackgroundAnimation = true };
        }

        public void HousingTypeOpened(HousingTypeEnum current)
        {
            var partial = new HousingType { SelectedHouse = current };
            Show(partial, TypeSettingEnum.HousingType, () => partial.GetSelectedElement());
        }

        public void HousingSizeOpened(HousingSizeEnum current)
        {
            var partial = new HousingSize { SelectedHouseSize = current };
            Show(partial, TypeSettingEnum.HousingSize, () => partial.GetSelectedElement());
        }

        public void NumLivingOpened(NumberEnum current)
        {
            var partial = new HousingResidents { SelectedNumber = current };
            Show(partial, TypeSettingEnum.NumLiving, () => partial.GetSelectedElement());
        }

        /// <summary>
        /// A null current starts from a new, empty HeatingOptions. The JSON round trip below gives
        /// the partial its own object tree.
        /// </summary>
        public void HeatingTypeOpened(HeatingOptions current)
        {
            // The partial writes taps into the options it is given, so it gets a copy: the
            // profile's options change only through OnSaved.
            var partial = new HousingHeatingMultipleChoice { HeatingOptions = JsonConvert.DeserializeObject<HeatingOptions>(JsonConvert.SerializeObject(current ?? new HeatingOptions())) };
            // The single-choice value is null here. The choice travels as HeatingOptions instead,
            // read from this partial's instance when Save runs.
            Show(partial, TypeSettingEnum.HousingHeating, () => null, partial.GetSelectedHeatingOptions);
        }

        public void MainHeatingTypeOpened(HeatingTypeEnum current, HeatingOptions chosenOptions)
        {
            // Only the heating types among the chosen options can be picked.
            var partial = chosenOptions == null ? new HousingHeating() : new HousingHeating(chosenOptions);
            partial.SelectedHeating = current;
            Show(partial, TypeSettingEnum.HousingMainHeating, () => partial.GetSelectedElement());
        }

        public void CookingTypeOpened(CookingTypeEnum current)
        {
            var partial = new HousingCooking { SelectedCooking = current };
            Show(partial, TypeSettingEnum.HousingCooking, () => partial.GetSelectedElement());
        }

        public void NumElCarsOpened(NumberEnum current)
        {
            var partial = new HousingElCars { SelectedNumber = current };
            Show(partial, TypeSettingEnum.HousingElCars, () => partial.GetSelectedElement());
        }

        public void SolarPanelsOpened(YesNoEnum current)
        {
            var partial = new HousingSolarPanels { SelectedChoice = current };
            Show(partial, TypeSettingEnum.HousingSolarPanels, () => partial.GetSelectedElement());
        }

        private void Show(View partial, TypeSettingEnum type, Func<Enum> chosen, Func<HeatingOptions> options = null)
        {
            _type = type;
            _chosen = chosen;
            _options = options;

            // A new button is made on each Show and wired only to this popup's Save. The app's
            // resources must hold the FlamaFontButtons style for the lookup to succeed.
            var save = new Button { Style = (Style)Application.Current.Resources["FlamaFontButtons"], Text = AppResources.Ok };
            save.Clicked += Save;

            // Replacing Content drops any partial shown earlier.
            Content = new StackLayout
            {
                Margin = new Thickness(10),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children = { partial, save }
            };
        }

        /// <summary>
        /// This handler is async void, so exceptions are not returned to a caller. It needs a prior
        /// Show, because until then _chosen is null.
        /// </summary>
        private async void Save(object sender, EventArgs e)
        {
            var chosen = _chosen();
            // For every setting but heating, options is null and the plain carrier gets the chosen
            // enum. For heating, the multiple-choice carrier gets a null enum plus the options.
            var options = _options?.Invoke();
            OnSaved?.Invoke(this, options == null
                ? new SettingsTypeChangeCarrier(_type, chosen)
                : new SettingsTypeChangeCarrierMultipleChoice(_type, chosen, options));
            // OnSaved handlers run before removal starts. The popup is removed whether or not
            // anyone subscribed.
            await PopupNavigation.RemovePageAsync(this);
        }
    }
}
