/*
 * Holds the app's shared colour palette as static Xamarin.Forms colours parsed once from hex, with
 * plain string copies of two of them for places that take a hex string.
 */
using Xamarin.Forms;

namespace Dinghy.Pages.Partials
{
    public class DinghyColors
    {
        /// <summary>
        /// Eight-digit hex puts alpha first, so 80 gives white at about half opacity.
        /// </summary>
        public static readonly Color TransparentWhite = Color.FromHex("#80FFFFFF");

        public static readonly Color DinghyBackground = Color.FromHex("#0A8FBD");
        /// <summary>
        /// Must be kept equal to the hex above by hand, since nothing links the two.
        /// </summary>
        public static string DinghyBackgroundString = "#0A8FBD";
        
        public static readonly Color ChooserText = Color.FromHex("#077FA9");

        public static readonly Color AppText = Color.White;

        public static readonly Color ButtonInactiveBackground = Color.FromHex("#30FFFFFF");
        /// <summary>
        /// Mirrors the hex above, a faint white overlay with alpha 30.
        /// </summary>
        public static string ButtonInactiveBackgroundString = "#30FFFFFF";

        public static readonly Color Separator = Color.FromHex("#D9D9D9");

        public static readonly Color GraphLightBlue = Color.FromHex("#6DB2C9");

        public static readonly Color TransparentBlue = Color.FromHex("#C045A4C5");
    }
}
