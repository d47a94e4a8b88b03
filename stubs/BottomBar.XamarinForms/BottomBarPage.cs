// Stand-in for BottomBar.XamarinForms: its BottomBarPage is a TabbedPage whose tabs a bottom bar shows;
// FixedMode keeps every tab's title visible. The platform renderer is not rebuilt.
using Xamarin.Forms;

namespace BottomBar.XamarinForms
{
    public class BottomBarPage : TabbedPage
    {
        public bool FixedMode { get; set; }
    }
}
