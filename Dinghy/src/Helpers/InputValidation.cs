/*
 * Normalises and checks user input. E-mail addresses and Norwegian phone numbers are stripped of
 * all whitespace and returned in a normal form, or as an empty string when they don't match. The
 * Is methods only test that result for emptiness. Household ids are checked against a fixed set of
 * constants.
 */
using System.Text.RegularExpressions;
using Dinghy.Common;

namespace Dinghy.Helpers {
    public class InputValidation {

        private static string RemoveWhitespace(string input) {
            // \s matches spaces, tabs and line breaks anywhere in the string, not just at the
            // ends. A null input makes Regex.Replace throw.
            return Regex.Replace(input, @"\s", "");
        }

        public static string GetValidEmailAddress(string email) {
            var noWhitespace = RemoveWhitespace(email).ToLower();

            return Regex.IsMatch(noWhitespace, @"^(.+\@.+\..+)$")
                ? noWhitespace
                : string.Empty;
        }

        public static bool IsValidNorwegianPhoneNumber(string phoneNumber) {
            return !string.IsNullOrEmpty(GetValidPhoneNumber(phoneNumber));
        }

        public static string GetValidPhoneNumber(string phoneNumber) {
            var noWhitespace = RemoveWhitespace(phoneNumber);

            // Accepts eight digits with an optional +47 or 0047 prefix. The length checks then
            // strip the prefix, so "+47 123 45 678" becomes "12345678".
            if (Regex.IsMatch(noWhitespace, @"^((\+|00)47)?\d{8}$")) {
                if (noWhitespace.Length == 8)
                    return noWhitespace;
                else if (noWhitespace.Length == 12 && noWhitespace.StartsWith("0047"))
                    return noWhitespace.Substring(4);
                else if (noWhitespace.Length == 11 && noWhitespace.StartsWith("+47"))
                    return noWhitespace.Substring(3);
            }

            return string.Empty;
        }

        public static bool IsValidEmailAddress(string email) {
            return !string.IsNullOrEmpty(GetValidEmailAddress(email));
        }

        /// <summary>
        /// Only the exact codes in HouseholdIds are accepted. Null or empty is rejected.
        /// </summary>
        public static bool IsValidHouseholdId(string accesscode) {
            if (string.IsNullOrEmpty(accesscode))
                return false;

            if (accesscode.Equals(HouseholdIds.A) ||
                accesscode.Equals(HouseholdIds.C) ||
                accesscode.Equals(HouseholdIds.D) ||
                accesscode.Equals(HouseholdIds.E) ||
                accesscode.Equals(HouseholdIds.F))
                return true;

            return false;
        }
    }
}
