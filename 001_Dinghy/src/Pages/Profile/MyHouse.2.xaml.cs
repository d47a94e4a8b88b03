using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dinghy.Services;
using Dinghy.Models;
using Dinghy.Common;
using Dinghy.Converters;
using Dinghy.Pages.Partials;

namespace Dinghy.Pages.Profile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyHouse : BaseContentPage
    {
        public MyHouse()
        {
            InitializeComponent();

            // Set after the rows are built; the value bindings stay pending until this context
            // arrives, then resolve against it.
            BindingContext = App.HouseholdView;
        }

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
            listItemStyle.Setters.Add(new Setter { Property = Layout.PaddingProperty, Value = new Thickness(15, 0, 30, 0) });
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

        private void AddListItem(StackLayout list, string icon, string titleKey, string valuePath, EventHandler tapped)
        {
            // Looks up the page-level styles by key, so InitializeComponent must assign Resources
            // before any call here, or the lookup throws KeyNotFoundException.
            var item = new StackLayout { Style = (Style)Resources["ListItem"] };

            var tap = new TapGestureRecognizer();
            // Attached to the whole row, so a tap on the icon, title or value opens the same page.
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
            // The binding path resolves against the page's BindingContext, App.HouseholdView,
            // which children inherit; a path missing there leaves the value blank without any
            // error.
            valueLabel.SetBinding(Label.TextProperty, valuePath);
            item.Children.Add(valueLabel);

            list.Children.Add(item);
            list.Children.Add(new BoxView { Style = (Style)Resources["Separator"] });
        }

        private static object Translate(string key)
        {
            // Called with no service provider, so this works only while TranslateExtension does
            // not consult the provider.
            return ((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        private async void OpenHousingSizes(object sender, EventArgs e) {
            // Each tap pushes a fresh page, so two quick taps push it twice.
            await Navigation.PushAsync(new HousingSizes());
        }
        
        private async void CookingTypeTapped(object sender, EventArgs e) {
            await Navigation.PushAsync(new PickCookingType());
        }

        private async void NumElCarsTapped(object sender, EventArgs e) {
            await Navigation.PushAsync(new NumOfElCars());
        }

        private async void SolarPanelsTapped(object sender, EventArgs e) {
            await Navigation.PushAsync(new SolarPanels());
        }


        private async void HeatingTypeTapped(object sender, EventArgs e) {
            await Navigation.PushAsync(new HeatingType());
        }

        private async void MainHeatingTypeTapped(object sender, EventArgs e) {
            await Navigation.PushAsync(new MainHeatingType());
        }

        private async void NumLivingTapped(object sender, EventArgs e) {
            await Navigation.PushAsync(new NumOfResidents());
        }

        private async void OpenHousingOptions(object sender, EventArgs e) {
            await Navigation.PushAsync(new HousingTypePicker());
	    }
    }
}
