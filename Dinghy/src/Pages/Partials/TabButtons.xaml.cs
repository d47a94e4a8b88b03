/*
 * Builds a horizontal row of tab buttons from resource keys, styling one as active and the rest as
 * inactive. The ActiveButton setter restyles every button in Buttons, so a button joins that list
 * before it can be activated. Clicking a non-active button makes it active and raises OnTabClicked
 * with its key.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Dinghy.Pages.Partials {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabButtons : Grid {
        private Button _activeButton;
        public event EventHandler OnTabClicked;
        public Button ActiveButton {
            get {
                return _activeButton;
            }
            set {
                // During construction this resets only the buttons created so far.
                foreach (var button in Buttons)
                {
                    button.Style = (Style)Resources["Inactive"];
                }
                _activeButton = value;
                _activeButton.Style = (Style)Resources["Active"];
                OnPropertyChanged(nameof(ActiveButton));
            }
        }
        public List<Button> Buttons;
        public TabButtons(string[] buttons, int indexOfActive)
        {
            Buttons = new List<Button>();
            InitializeComponent();
            // indexOfActive must lie within buttons, or the indexing throws.
            CreateButtons(buttons, buttons[indexOfActive]);
        }
        void CreateButtons(IEnumerable<string> buttons, string active)
        {
            foreach (var button in buttons)
            {
                var btn = new Button();
                // If GetString returns null, ToUpper throws, so the raw key becomes the label.
                try { btn.Text = Resx.AppResources.ResourceManager.GetString(button).ToUpper(); }
                catch
                {
                    btn.Text = button;
                }

                Buttons.Add(btn);

                // Keys are compared as strings, so with duplicate keys the last matching button
                // ends up active.
                if (active == button)
                {
                    ActiveButton = btn;
                }
                else
                {
                    btn.Style = (Style)Resources["Inactive"];
                }

                btn.Clicked += (sender, args) =>
                {
                    var clickedButton = (Button)sender;

                    // Clicking the active tab again does nothing and raises no event.
                    if (clickedButton.Equals(ActiveButton))
                    {
                        return;
                    }

                    ActiveButton = clickedButton;
                    // The event carries the resource key, not the uppercased label.
                    OnTabClicked?.Invoke(this, new Events.StringEvent(button));
                };

                Children.AddHorizontal(btn);
            }
        }
    }
}
