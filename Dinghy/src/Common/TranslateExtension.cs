using System;
using Dinghy.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dinghy.Common
{
    /// <summary>
    /// XAML markup extension that looks up Text in AppResources for AppResources.Culture, e.g.
    /// {common:Translate Text=Next} or {common:Translate Next}. A key with no resource gives the
    /// key itself, and a null key gives an empty string. The service provider is not consulted,
    /// so ProvideValue(null) works from code too.
    /// </summary>
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
            {
                return "";
            }

            return AppResources.ResourceManager.GetString(Text, AppResources.Culture) ?? Text;
        }
    }
}
