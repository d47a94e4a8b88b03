using Xamarin.Forms;

namespace Dinghy
{
    /// <summary>
    /// The root of every page of the app.
    /// </summary>
    public class BaseContentPage : ContentPage
    {
    }
}
