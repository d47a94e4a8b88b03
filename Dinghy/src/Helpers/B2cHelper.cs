/*
 * Reads identity data from MSAL users and ID tokens and clears the users cached in App.PCA.
 * GetUserByPolicy and ParseIdToken each take one dot-separated segment, decode it from base64url
 * with Base64UrlDecode, then match it against a policy name or parse it as JSON claims.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Identity.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dinghy.Helpers
{
    public static class B2cHelper
    {

        public static IUser GetUserByPolicy(IEnumerable<IUser> users, string policy)
        {
            foreach (var user in users)
            {
                string userIdentifier = Base64UrlDecode(user.Identifier.Split('.')[0]);
                // Only the policy is lowercased, so the decoded segment must itself end in
                // lowercase text to match; the first matching user wins.
                if (userIdentifier.EndsWith(policy.ToLower(), StringComparison.CurrentCulture)) return user;
            }

            // Null when no user matches, including an empty user list.
            return null;
        }

        // Clean Cache from all users . Can be used to UI testing on each start
        public static void LogOut()
        {
            foreach (var user in App.PCA.Users)
            {
                App.PCA.Remove(user);
            }
        }

        static string Base64UrlDecode(string s)
        {
            s = s.Replace('-', '+').Replace('_', '/');
            // Pads to a multiple of four: a 10-character input gets (4 - 2) % 4 = 2 '=' signs, an
            // 8-character one gets none.
            s = s.PadRight(s.Length + (4 - s.Length % 4) % 4, '=');
            var byteArray = Convert.FromBase64String(s);
            return System.Text.Encoding.UTF8.GetString(byteArray, 0, byteArray.Length);
        }

        public static B2cJwtIdToken ParseIdToken(string idToken)
        {
            // Get the piece with actual user info
            idToken = idToken.Split('.')[1];
            idToken = Base64UrlDecode(idToken);
            return JObject.Parse(idToken).ToObject<B2cJwtIdToken>();
        }
    }

    /// <summary>
    /// Holds the idp, sub, emails, given_name and family_name claims; other payload claims are not
    /// mapped.
    /// </summary>
    public class B2cJwtIdToken
    {
        [JsonProperty("idp")]
        public string Provider { get; set; }
        [JsonProperty("sub")]
        public string Subject { get; set; }
        [JsonProperty("emails")]
        public List<string> Emails { get; set; }
        [JsonProperty("given_name")]
        public string FirstName { get; set; }
        [JsonProperty("family_name")]
        public string LastName { get; set; }
    }
}
