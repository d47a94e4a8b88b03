/*
 * Capitalises a word: first letter upper-case and the rest lower-case, so "hELLO" becomes "Hello".
 * Null and empty strings come back unchanged.
 */
namespace Dinghy.Helpers {
    public class StringHelper {
        public static string Capitalize(string s) {
            if (string.IsNullOrEmpty(s))
                return s;
            if (s.Length == 1)
                return s.ToUpper();
            return s.Substring(0, 1).ToUpper() + s.Substring(1).ToLower();
        }
    }
}
