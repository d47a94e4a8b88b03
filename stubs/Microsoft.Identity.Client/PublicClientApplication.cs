// Stand-in for MSAL 1.x (Microsoft.Identity.Client): the sign-in service is not rebuilt. Accounts come
// from accounts.json beside this assembly; the interactive call signs in the account whose e-mail is in
// MSAL_STANDIN_ACCOUNT; signed-in users persist in a cache file in the phone's storage.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Microsoft.Identity.Client
{
    public interface IUser
    {
        string Identifier { get; }
        string DisplayableId { get; }
        string Name { get; }
        string IdentityProvider { get; }
    }

    public class UIParent
    {
    }

    public class MsalException : Exception
    {
        public MsalException(string errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public string ErrorCode { get; }
    }

    public class AuthenticationResult
    {
        public string AccessToken { get; internal set; }
        public string IdToken { get; internal set; }
        public IUser User { get; internal set; }
        public DateTimeOffset ExpiresOn { get; internal set; }
    }

    public class PublicClientApplication
    {
        private readonly string _policy;
        private readonly string _tenant;

        public PublicClientApplication(string clientId, string authority)
        {
            ClientId = clientId;
            Authority = authority;
            // https://host/tfp/{tenant}/{policy}
            var parts = new Uri(authority).AbsolutePath.Trim('/').Split('/');
            _tenant = parts.Length > 1 ? parts[1] : "";
            _policy = parts.Length > 2 ? parts[2] : "";
        }

        public string ClientId { get; }
        public string Authority { get; }
        public string RedirectUri { get; set; }

        public IEnumerable<IUser> Users => LoadCache().Select(a => (IUser)new User(a, Identifier(a))).ToList();

        public void Remove(IUser user)
        {
            SaveCache(LoadCache().Where(a => Identifier(a) != user.Identifier).ToList());
        }

        public Task<AuthenticationResult> AcquireTokenSilentAsync(string[] scopes, IUser user)
        {
            return AcquireTokenSilentAsync(scopes, user, Authority, false);
        }

        /// <summary>
        /// Scopes, authority and forceRefresh are ignored in this stub, whereas MSAL uses them to
        /// pick or refresh the cached token.
        /// </summary>
        public Task<AuthenticationResult> AcquireTokenSilentAsync(string[] scopes, IUser user, string authority, bool forceRefresh)
        {
            var account = user == null ? null : LoadCache().FirstOrDefault(a => Identifier(a) == user.Identifier);
            // MSAL throws MsalUiRequiredException here, but this stub throws the base
            // MsalException with the same error code.
            if (account == null)
                throw new MsalException("user_null", "No cached user; call AcquireTokenAsync.");
            return Task.FromResult(Issue(account));
        }

        public async Task<AuthenticationResult> AcquireTokenAsync(string[] scopes, IUser user, UIParent parent)
        {
            // Unlike MSAL, this stub shows no sign-in UI and ignores scopes, user and parent.
            await Task.Delay(50);
            var email = Environment.GetEnvironmentVariable("MSAL_STANDIN_ACCOUNT");
            var account = string.IsNullOrEmpty(email) ? null : Accounts().FirstOrDefault(a =>
                a["emails"]?.Values<string>().Any(e => string.Equals(e, email, StringComparison.OrdinalIgnoreCase)) == true);
            if (account == null)
                throw new MsalException("authentication_canceled", "User canceled authentication.");
            var cache = LoadCache().Where(a => Identifier(a) != Identifier(account)).ToList();
            cache.Add(account);
            SaveCache(cache);
            return Issue(account);
        }

        private AuthenticationResult Issue(JObject account)
        {
            var claims = new JObject
            {
                ["sub"] = account["sub"],
                ["idp"] = account["idp"],
                ["emails"] = account["emails"],
                ["given_name"] = account["given_name"],
                ["family_name"] = account["family_name"],
                ["tfp"] = _policy,
                ["aud"] = ClientId
            };
            // This stub builds the token locally, unsigned, and returns it as both the id and the
            // access token, whereas MSAL returns signed tokens issued by the sign-in service.
            var header = Base64Url("{\"alg\":\"none\",\"typ\":\"JWT\"}");
            var idToken = header + "." + Base64Url(claims.ToString(Formatting.None)) + ".";
            return new AuthenticationResult
            {
                IdToken = idToken,
                AccessToken = idToken,
                User = new User(account, Identifier(account)),
                ExpiresOn = DateTimeOffset.UtcNow.AddHours(1)
            };
        }

        private string Identifier(JObject account)
        {
            return Base64Url($"{account["sub"]}-{_policy.ToLowerInvariant()}") + "." + Base64Url(_tenant);
        }

        private static string Base64Url(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        private static List<JObject> Accounts()
        {
            var file = Path.Combine(Path.GetDirectoryName(typeof(PublicClientApplication).Assembly.Location), "accounts.json");
            return JArray.Parse(File.ReadAllText(file)).OfType<JObject>().ToList();
        }

        private static string CacheFile => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Dinghy", "msal-cache.json");

        private static List<JObject> LoadCache()
        {
            return File.Exists(CacheFile) ? JArray.Parse(File.ReadAllText(CacheFile)).OfType<JObject>().ToList() : new List<JObject>();
        }

        private static void SaveCache(List<JObject> accounts)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(CacheFile));
            File.WriteAllText(CacheFile, new JArray(accounts).ToString());
        }

        private class User : IUser
        {
            public User(JObject account, string identifier)
            {
                Identifier = identifier;
                DisplayableId = account["emails"]?.First?.ToString();
                Name = $"{account["given_name"]} {account["family_name"]}";
                IdentityProvider = account["idp"]?.ToString();
            }

            public string Identifier { get; }
            public string DisplayableId { get; }
            public string Name { get; }
            public string IdentityProvider { get; }
        }
    }
}
