using System.Globalization;

namespace Dinghy
{
    /// <summary>
    /// Implemented by each platform head: the device culture, and setting it for the process.
    /// </summary>
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();

        void SetLocale(CultureInfo culture);
    }
}
