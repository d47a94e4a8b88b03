/*
 * Shows and edits a household's housing profile. The constructor builds the rows in code, binds
 * each value label to a string property on the page itself, and starts loading the profile for the
 * current customer's household. Each loaded field is kept twice: once as the raw choice in an enum
 * or options field, which seeds the picker, and once as a display string whose setter raises a
 * change notice so its bound label refreshes. Tapping a row primes one shared SettingsPopup with
 * the current choice and pushes it. When the popup raises OnSaved, SettingsEvent writes the choice
 * into the field, the display string and the loaded profile, logs an analytics event and sends the
 * whole profile back to be saved.
 */
using Dinghy.Common;
using Dinghy.Converters;
using Dinghy.Events;
using Dinghy.Models;
using Dinghy.Models.Enums;
using Dinghy.Pages.Partials;
using Dinghy.Pages.Profile.Popup;
using Dinghy.Resx;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dinghy.Pages.Profile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyHouse : BaseContentPage
    {
        /// <summary>
        /// Backing stores for the display strings that the row labels bind to; they stay null, so
        /// the labels stay blank, until GetData fills them.
        /// </summary>
        private string _houseTypeKeeper;
        private string _houseSizeKeeper;
        private string _numLivingKeeper;
        private string _heatingTypeKeeper;
        private string _mainHeatingTypeKeeper;
        private string _cookingTypeKeeper;
        private string _numElCarsKeeper;
        private string _solarPanelsKeeper;

        /// <summary>
        /// Each of these properties raises OnPropertyChanged with its own name, which must match
        /// the binding path passed to AddListItem, or the row's label never updates.
        /// </summary>
        public string HouseType
        {
            get { return _houseTypeKeeper; }
            set {
                _houseTypeKeeper = value;
                OnPropertyChanged("HouseType");
            }
        }
        public string HouseSize
        {
            get { return _houseSizeKeeper; }
            set {
                _houseSizeKeeper = value;
                OnPropertyChanged("HouseSize");
            }
        }
        public string NumLiving
        {
            get { return _numLivingKeeper; }
            set {
                _numLivingKeeper = value;
                OnPropertyChanged("NumLiving");
            }
        }
        public string HeatingType
        {
            get { return _heatingTypeKeeper; }
            set {
                _heatingTypeKeeper = value;
                OnPropertyChanged("HeatingType");
            }
        }
        public string MainHeatingType
        {
            get { return _mainHeatingTypeKeeper; }
            set {
                _mainHeatingTypeKeeper = value;
                OnPropertyChanged("MainHeatingType");
            }
        }
        public string CookingType
        {
            get { return _cookingTypeKeeper; }
            set {
                _cookingTypeKeeper = value;
                OnPropertyChanged("CookingType");
            }
        }
        public string NumElCars
        {
            get { return _numElCarsKeeper; }
            set {
                _numElCarsKeeper = value;
                OnPropertyChanged("NumElCars");
            }
        }
        public string SolarPanels
        {
            get { return _solarPanelsKeeper; }
            set {
                _solarPanelsKeeper = value;
                OnPropertyChanged("SolarPanels");
            }
        }

        /// <summary>
        /// Raw choices handed to the popup when a row is tapped; before the profile loads they hold
        /// the enums' default values. userProfile stays null until GetData completes, and
        /// SettingsEvent and SaveProfile both work on that one object.
        /// </summary>
        private HousingTypeEnum _houseType;
        private HousingSizeEnum _houseSize;
        private NumberEnum _numLiving;
        private HeatingOptions _heatingOptions;
        private HeatingTypeEnum _mainHeatingType;
        private CookingTypeEnum _cookingType;
        private NumberEnum _numElCars;
        private YesNoEnum _solarPanels;
        private UserProfile userProfile;

        /// <summary>
        /// Used both to load and to save the profile, in each case keyed by the current customer's
        /// household id.
        /// </summary>
        DockProvider _dock = new DockProvider();

        /// <summary>
        /// Maps each choice of every profile enum to its display label. Boxed enums of different
        /// types compare unequal, so each enum can have its own Empty key. A repeated key throws
        /// while the type initializes. The labels are read once, so a later culture change does not
        /// update them. Each Empty shows as an empty label.
        /// </summary>
        private static readonly Dictionary<Enum, string> _translateDictionary = new Dictionary<Enum, string>
        {
            { HousingTypeEnum.Empty, "" },
            { HousingTypeEnum.House, Resx.AppResources.House},
            { HousingTypeEnum.TownHouse, Resx.AppResources.Townhouse },
            { HousingTypeEnum.Apartment, Resx.AppResources.Apartment },
            { HousingTypeEnum.Cabin, Resx.AppResources.Cabin },

            { HousingSizeEnum.Empty, ""},
            { HousingSizeEnum.Small, "0-40 m2"},
            { HousingSizeEnum.Medium, "41-80 m2"},
            { HousingSizeEnum.Large, "81-100 m2"},
            { HousingSizeEnum.XLarge, "100+ m2"},

            { HeatingTypeEnum.Empty, "" },
            { HeatingTypeEnum.ElectricRadiators, Resx.AppResources.ElectricRadiators},
            { HeatingTypeEnum.HeatingCables, Resx.AppResources.HeatingCables},
            { HeatingTypeEnum.DistrictHeating, Resx.AppResources.DistrictHeating},
            { HeatingTypeEnum.HeatPump, Resx.AppResources.HeatPump},
            { HeatingTypeEnum.WoodBurningStove, Resx.AppResources.WoodStove},
            { HeatingTypeEnum.GasFireplace, Resx.AppResources.GasFireplace},
            { HeatingTypeEnum.PelletStove, Resx.AppResources.PelletStove},
            { HeatingTypeEnum.OilFurnaces, Resx.AppResources.OilFurnaces},

            { CookingTypeEnum.Empty, "" },
            { CookingTypeEnum.Electricity, Resx.AppResources.Power},
            { CookingTypeEnum.Gas, Resx.AppResources.Gas},

            { YesNoEnum.Empty, ""},
            { YesNoEnum.Yes, Resx.AppResources.Yes},
            { YesNoEnum.No, Resx.AppResources.No},
        };
        /// <summary>
        /// The heating row shows this same label whatever heating options are chosen, so the method
        /// takes no argument and serves both loading and saving.
        /// </summary>
        private static string GetHeatingOptionsPreviewText() => AppResources.Multiple;
        /// <summary>
        /// One popup instance serves every row; before each push it is primed with the row's
        /// setting and current value.
        /// </summary>
        private readonly SettingsPopup _settingsPopup;
        public MyHouse()
        {
            InitializeComponent();
            _settingsPopup = new SettingsPopup();
            // Subscribing once here, rather than on each tap, gives a single SettingsEvent call
            // per save even though the popup is pushed many times.
            _settingsPopup.OnSaved += SettingsEvent;
            // The bindings made in InitializeComponent look up their paths on this page once this
            // is set.
            BindingContext = this;
            GetData();
        }
        /// <summary>
        /// Runs as async void from the constructor, so the constructor returns at the first await
        /// and the fields fill in later; an exception after that await does not reach the
        /// constructor.
        /// </summary>
        private async void GetData()
        {
            var res = await _dock.GetProfile(MarketUserProvider.Customer.HouseholdId);
            userProfile = res.Data;

            _houseType = userProfile.houseType;
            // Each enum read from the profile must be a key of _translateDictionary, or the
            // indexer throws KeyNotFoundException; an Empty value maps to an empty label.
            HouseType = _translateDictionary[ _houseType];
            _houseSize = userProfile.houseSize;
            HouseSize = _translateDictionary[_houseSize];
            // The row text comes from the raw count: with a cap of 5, 5 residents shows "5+" and 3
            // shows "3". The same count is then cast to NumberEnum to seed the picker.
            NumLiving = GetNumberPreviewText(userProfile.numberOfResidents, 5);
            _numLiving = (NumberEnum)userProfile.numberOfResidents;

            _heatingOptions = userProfile.heating;
            HeatingType = GetHeatingOptionsPreviewText();

            _mainHeatingType = userProfile.mainHeating;
            MainHeatingType = _translateDictionary[_mainHeatingType];
            _cookingType = userProfile.cooking;
            CookingType = _translateDictionary[_cookingType];
            // Electric cars use a cap of 4, so 4 shows as "4+".
            NumElCars = GetNumberPreviewText(userProfile.numberOfElCars, 4);
            _numElCars = (NumberEnum)userProfile.numberOfElCars;
            // Loading maps the boolean straight to Yes or No, so after a load the solar row never
            // shows the Empty label.
            _solarPanels = userProfile.hasSolarPanels ? YesNoEnum.Yes : YesNoEnum.No;
            SolarPanels = _translateDictionary[_solarPanels];
        }

        /// <summary>
        /// Adds a plus sign only when n equals max; values above max print without one, so (6, 5)
        /// gives "6".
        /// </summary>
        private static string GetNumberPreviewText(int n, int max)
        {
            return n == max ? $"{n}+" : $"{n}";
        }
        protected override void OnAppearing()
        {
            // Title is the text set in InitializeComponent, so every visit is tracked under that
            // page name.
            GASCall.Track_App_Page(Title);
        }

        /// <summary>
        /// Handler for the popup's OnSaved. The argument e must be a SettingsTypeChangeCarrier, or
        /// the multiple-choice carrier for the heating case, since the casts throw
        /// InvalidCastException otherwise.
        /// </summary>
        private void SettingsEvent(object sender, EventArgs e)
        {
            // Before the profile has loaded there is nothing to change or save.
            if (userProfile == null)
                return;
            // Every case follows the same order: cast Chosen to the row's enum, refresh the
            // display string through the dictionary or the number helper, copy the value into
            // userProfile, then track the event with the display text.
            switch (((SettingsTypeChangeCarrier)e).TypeSetting)
            {
                case TypeSettingEnum.HousingType:
                    _houseType = (HousingTypeEnum)((SettingsTypeChangeCarrier)e).Chosen;
                    HouseType = _translateDictionary[_houseType];
                    userProfile.houseType = _houseType;
                    GASCall.Track_App_Event(GAEventCategory.ButtonPress, "Valgt hustype", HouseType);
                    break;

                case TypeSettingEnum.HousingSize:
                    _houseSize = (HousingSizeEnum)((SettingsTypeChangeCarrier)e).Chosen;
                    HouseSize = _translateDictionary[_houseSize];
                    userProfile.houseSize = _houseSize;
                    GASCall.Track_App_Event(GAEventCategory.ButtonPress, "Valgt husstørrelse", HouseSize);
                    break;

                case TypeSettingEnum.NumLiving:
                    _numLiving = (NumberEnum)((SettingsTypeChangeCarrier)e).Chosen;
                    // For an int-based enum, GetHashCode returns its number, reversing the cast in
                    // GetData; a choice numbered 5 shows "5+" and stores 5.
                    NumLiving = GetNumberPreviewText(_numLiving.GetHashCode(), 5);
                    userProfile.numberOfResidents = _numLiving.GetHashCode();
                    GASCall.Track_App_Event(GAEventCategory.ButtonPress, "Valgt antall ", NumLiving);
                    break;

                case TypeSettingEnum.HousingHeating:
                    // Heating is a multiple choice, so this case reads the options object from the
                    // derived carrier instead of Chosen.
                    _heatingOptions = ((SettingsTypeChangeCarrierMultipleChoice)e).HeatingOptions;
                    HeatingType = GetHeatingOptionsPreviewText();
                    userProfile.heating = _heatingOptions;
                    GASCall.Track_App_Event(GAEventCategory.ButtonPress, "Valgt oppvarming ", HeatingType);
                    break;

                case TypeSettingEnum.HousingMainHeating:
                    _mainHeatingType = (HeatingTypeEnum)((SettingsTypeChangeCarrier)e).Chosen;
                    MainHeatingType = _translateDictionary[_mainHeatingType];
                    userProfile.mainHeating = _mainHeatingType;
                    GASCall.Track_App_Event(GAEventCategory.ButtonPress, "Valgt hovedoppvarming ", MainHeatingType);
                    break;

                case TypeSettingEnum.HousingCooking:
                    _cookingType = (CookingTypeEnum)((SettingsTypeChangeCarrier)e).Chosen;
                    CookingType = _translateDictionary[_cookingType];
                    userProfile.cooking = _cookingType;
                    GASCall.Track_App_Event(GAEventCategory.ButtonPress, "Valgt matlaging ", CookingType);
                    break;

                case TypeSettingEnum.HousingElCars:
                    _numElCars = (NumberEnum)((SettingsTypeChangeCarrier)e).Chosen;
                    NumElCars = GetNumberPreviewText(_numElCars.GetHashCode(), 4);
                    userProfile.numberOfElCars = _numElCars.GetHashCode();
                    GASCall.Track_App_Event(GAEventCategory.ButtonPress, "Valgt antall ", NumElCars);
                    break;

                case TypeSettingEnum.HousingSolarPanels:
                    _solarPanels = (YesNoEnum)((SettingsTypeChangeCarrier)e).Chosen;
                    SolarPanels = _translateDictionary[_solarPanels];
                    // The profile's flag becomes true only when the chosen value's number is 1;
                    // any other choice, Empty included, saves as false.
                    userProfile.hasSolarPanels = _solarPanels.GetHashCode() == 1;
                    GASCall.Track_App_Event(GAEventCategory.ButtonPress, "Valgt solcellepanel ", SolarPanels);

                    break;
            }
            // Runs after the switch whatever the setting type, so an unmatched type still resends
            // the unchanged profile. SaveProfile is not awaited, so the handler returns before the
            // save finishes.
            SaveProfile();
        }

        /// <summary>
        /// Sends the whole userProfile object, not only the changed field, so any single edit
        /// writes every housing value at once.
        /// </summary>
        private async void SaveProfile()
        {
            await _dock.SaveProfile(MarketUserProvider.Customer.HouseholdId, userProfile);

        }
        /// <summary>
        /// Each tap handler tells the popup which setting and current value to show, then pushes
        /// it; the user's choice comes back through SettingsEvent, not through this await.
        /// </summary>
        private async void OpenHousingOptions(object sender, EventArgs e)
        {
            _settingsPopup.HousingTypeOpened(_houseType);
            await Navigation.PushPopupAsync(_settingsPopup);
        }
        private async void OpenHousingSizes(object sender, EventArgs e)
        {
            _settingsPopup.HousingSizeOpened(_houseSize);
            await Navigation.PushPopupAsync(_settingsPopup);
        }
        private async void NumLivingTapped(object sender, EventArgs e)
        {
            _settingsPopup.NumLivingOpened(_numLiving);
            await Navigation.PushPopupAsync(_settingsPopup);
        }
        private async void HeatingTypeTapped(object sender, EventArgs e)
        {
            _settingsPopup.HeatingTypeOpened(_heatingOptions);
            await Navigation.PushPopupAsync(_settingsPopup);
        }

        private async void MainHeatingTypeTapped(object sender, EventArgs e)
        {
            // Main heating also passes the chosen heating options, which are null until the
            // profile has loaded.
            _settingsPopup.MainHeatingTypeOpened(_mainHeatingType, userProfile?.heating);
            await Navigation.PushPopupAsync(_settingsPopup);
        }

        private async void CookingTypeTapped(object sender, EventArgs e)
        {
            _settingsPopup.CookingTypeOpened(_cookingType);
            await Navigation.PushPopupAsync(_settingsPopup);
        }

        private async void NumElCarsTapped(object sender, EventArgs e)
        {
            _settingsPopup.NumElCarsOpened(_numElCars);
            await Navigation.PushPopupAsync(_settingsPopup);
        }
        private async void SolarPanelsTapped(object sender, EventArgs e)
        {
            _settingsPopup.SolarPanelsOpened(_solarPanels);
            await Navigation.PushPopupAsync(_settingsPopup);
        }
        private async void NavigateBack(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        /// <summary>
        /// Builds the page in code. The named styles go into Resources first, because AddListItem
        /// fetches them by key and a missing key throws.
        /// </summary>
        private void InitializeComponent()
        {
            var uppercaseConverter = new UppercaseConverter();

            var separatorStyle = new Style(typeof(BoxView));
            separatorStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White });
            separatorStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 1d });
            separatorStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.End });
            separatorStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand });
            separatorStyle.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 0.4 });

            var listItemStyle = new Style(typeof(StackLayout));
            listItemStyle.Setters.Add(new Setter { Property = Xamarin.Forms.Layout.PaddingProperty, Value = new Thickness(15, 0, 30, 0) });
            listItemStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand });
            listItemStyle.Setters.Add(new Setter { Property = StackLayout.OrientationProperty, Value = StackOrientation.Horizontal });
            listItemStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0, 10, 0, 10) });

            var listIconStyle = new Style(typeof(Image));
            listIconStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            listIconStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Start });
            listIconStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 40d });
            listIconStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0, -35, 0, -35) });

            var listLabelStyle = new Style(typeof(Label)) { BasedOn = (Style)Application.Current.Resources["FlamaFont"] };
            listLabelStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            listLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = DinghyColors.AppText });

            Resources = new ResourceDictionary
            {
                { "UppercaseConverter", uppercaseConverter },
                { "Separator", separatorStyle },
                { "ListItem", listItemStyle },
                { "ListIcon", listIconStyle },
                { "ListLabel", listLabelStyle }
            };

            Title = "Min husstand";
            BackgroundImage = "los_background.png";

            var list = new StackLayout
            {
                Margin = new Thickness(0, 20, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var specificationsLabel = new Label { Style = listLabelStyle, FontSize = 16 };
            specificationsLabel.SetBinding(Label.TextProperty, new Binding(Binding.SelfPath, converter: uppercaseConverter, source: Translate("YourSpecifications")));
            var specificationsItem = new StackLayout { Style = listItemStyle };
            specificationsItem.Children.Add(specificationsLabel);
            list.Children.Add(specificationsItem);
            list.Children.Add(new BoxView { Style = separatorStyle });

            AddListItem(list, "icn_minhusstand_type.png", "TypeOfHousing", "HouseType", OpenHousingOptions);
            AddListItem(list, "icn_minhusstand_storrelse.png", "HousingSize", "HouseSize", OpenHousingSizes);
            AddListItem(list, "icn_minhusstand_beboere.png", "NumberOfResidents", "NumLiving", NumLivingTapped);
            AddListItem(list, "icn_minhusstand_oppvarming", "Heating", "HeatingType", HeatingTypeTapped);
            AddListItem(list, "icn_minhusstand_hovedoppvarming", "MainHeating", "MainHeatingType", MainHeatingTypeTapped);
            AddListItem(list, "icn_minhusstand_matlaging.png", "Cooking", "CookingType", CookingTypeTapped);
            AddListItem(list, "icn_minhusstand_elbil.png", "NumberOfElCars", "NumElCars", NumElCarsTapped);
            AddListItem(list, "icn_minhusstand_solcelle.png", "SolarPanels", "SolarPanels", SolarPanelsTapped);

            var root = new StackLayout();
            root.Children.Add(new NavigationHeader("True", "MyHousehold"));
            root.Children.Add(new ScrollView { Content = list });

            Content = root;
        }

        /// <summary>
        /// Appends one tappable row (icon, translated title and a value label bound to valuePath),
        /// followed by a separator. The tap recognizer sits on the whole row, so a touch anywhere
        /// on it calls tapped.
        /// </summary>
        private void AddListItem(StackLayout list, string icon, string titleKey, string valuePath, EventHandler tapped)
        {
            var item = new StackLayout { Style = (Style)Resources["ListItem"] };

            var tap = new TapGestureRecognizer();
            tap.Tapped += tapped;
            item.GestureRecognizers.Add(tap);

            item.Children.Add(new Image { Source = icon, Style = (Style)Resources["ListIcon"] });
            item.Children.Add(new Label
            {
                Style = (Style)Resources["ListLabel"],
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = (string)Translate(titleKey)
            });

            var valueLabel = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                Style = (Style)Resources["ListLabel"]
            };
            // The binding path resolves against the page's BindingContext, the page itself,
            // which children inherit; a path missing there leaves the value blank without any
            // error.
            valueLabel.SetBinding(Label.TextProperty, valuePath);
            item.Children.Add(valueLabel);

            list.Children.Add(item);
            list.Children.Add(new BoxView { Style = (Style)Resources["Separator"] });
        }

        private static object Translate(string key)
        {
            // ProvideValue is called with a null service provider and the result is returned as
            // object; AddListItem casts it to string, and the heading binding uses it as its
            // source.
            return ((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }
    }
}
