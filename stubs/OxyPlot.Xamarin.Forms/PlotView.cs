// Stand-in for OxyPlot.Xamarin.Forms: a PlotView that holds a bindable PlotModel (the phone stand-in
// prints its series) and the Xamarin.Forms colour conversion. The plot renderers are not rebuilt.
using Xamarin.Forms;

namespace OxyPlot.Xamarin.Forms
{
    public class PlotView : View
    {
        public static readonly BindableProperty ModelProperty =
            BindableProperty.Create(nameof(Model), typeof(PlotModel), typeof(PlotView));

        public PlotModel Model
        {
            get => (PlotModel)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }
    }

    public static class ExtensionMethods
    {
        public static OxyColor ToOxyColor(this Color color)
        {
            return OxyColor.FromArgb((byte)(color.A * 255), (byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255));
        }
    }
}
