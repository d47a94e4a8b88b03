/*
 * Exposes label text, size, colour and an arrow size as properties of a StackLayout and binds its
 * XAML to itself. The constructors that take text first look it up in the app's resource strings,
 * then all of them pass through one shared setup step.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dinghy.Pages.Partials {

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LabelWithArrow : StackLayout {
        public string LabelText { get; set; }
        public int LabelSize { get; set; }
        public string LabelColor { get; set; }
        public string PaddingElement { get; set; }
        public int LabelArrowSize { get; private set; }

        public LabelWithArrow() {
            CreateElement(labelText: "No text", labelSize: 16, labelColor: "#FFFFFF");
        }

        /// <summary>
        /// A key with no resource entry yields null, so the raw text is shown as given.
        /// </summary>
        public LabelWithArrow(string labelText) {
            // If a value is translatable, use that value instead
            labelText = Resx.AppResources.ResourceManager.GetString(labelText) ?? labelText;

            CreateElement(labelText: labelText, labelSize: 16, labelColor: "#FFFFFF");
        }

        public LabelWithArrow(string labelText, int labelSize) {
            // If a value is translatable, use that value instead
            labelText = Resx.AppResources.ResourceManager.GetString(labelText) ?? labelText;

            CreateElement(labelText: labelText, labelSize: labelSize, labelColor: "#FFFFFF");
        }

        public LabelWithArrow(string labelText, int labelSize, string labelColor) {
            // If a value is translatable, use that value instead
            labelText = Resx.AppResources.ResourceManager.GetString(labelText) ?? labelText;

            CreateElement(labelText: labelText, labelSize: labelSize, labelColor: labelColor);
        }

        /// <summary>
        /// The properties are filled before InitializeComponent, so the XAML's bindings find them
        /// set once the context is assigned.
        /// </summary>
        private void CreateElement(string labelText = "No text", int labelSize = 16, string labelColor = "#FFFFFF") {
            LabelText = labelText;
            LabelSize = labelSize;
            LabelColor = labelColor;

            InitializeComponent();

            // The arrow size always equals the label size, so a size of 20 gives an arrow of 20.
            LabelArrowSize = LabelSize;

            // These properties raise no change notification, so later assignments to them do not
            // reach the view.
            BindingContext = this;
        }
    }
}
