// Stand-in for the household data API ("Dock") and the market-user API: data files, persisted state and the outbox.
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Dinghy.Models;
using Newtonsoft.Json;

namespace DinghyServer
{
    public class Link { public string Sid, Provider, HouseholdId, Comment; public DateTime Linked; }
    public class Pending { public string Sid, Provider, HouseholdId, Code, Comment; public DateTime Expires; }

    /// <summary>What changes while the server runs; kept in state.json in the state folder.</summary>
    public class State
    {
        public List<Link> Links = new List<Link>();
        public List<Pending> Pending = new List<Pending>();
        public Dictionary<string, UserProfile> Profiles = new Dictionary<string, UserProfile>();
    }

    public class HouseholdFile { public List<HouseholdData> Households; public List<Link> Links; }

    public static class MarketUserHousehold
    {
        /// <summary>The market-user API's view of a household.</summary>
        public static Dinghy.Models.MarketUser.Household From(HouseholdData h) => new Dinghy.Models.MarketUser.Household
        {
            HouseholdId = h.Id, MeterId = h.MeterId, FullName = h.Name, Phone = h.Phone,
            Address = h.Address, PostCode = h.PostCode, City = h.City, County = h.County
        };
    }

    public class Store
    {
        public readonly List<HouseholdData> Households;
        public readonly Tariff Tariff;
        public readonly NewsItems News;
        public readonly MessageItems Messages;
        readonly Dictionary<string, UserProfile> dataProfiles;
        readonly string statePath, outboxPath;
        readonly State state;
        readonly object gate = new object();

        public Store(string dataDir, string stateDir)
        {
            T Read<T>(string name) => JsonConvert.DeserializeObject<T>(File.ReadAllText(Path.Combine(dataDir, name)));
            var file = Read<HouseholdFile>("households.json");
            Households = file.Households;
            dataProfiles = Read<Dictionary<string, UserProfile>>("profiles.json");
            Tariff = Read<Tariff>("tariff.json");
            News = Read<NewsItems>("news.json");
            Messages = Read<MessageItems>("messages.json");
            Directory.CreateDirectory(stateDir);
            statePath = Path.Combine(stateDir, "state.json");
            outboxPath = Path.Combine(stateDir, "outbox.log");
            state = File.Exists(statePath)
                ? JsonConvert.DeserializeObject<State>(File.ReadAllText(statePath))
                : new State { Links = file.Links ?? new List<Link>() };
            Save();
        }

        void Save()
        {
            var tmp = statePath + ".tmp";
            File.WriteAllText(tmp, JsonConvert.SerializeObject(state, Formatting.Indented));
            File.Move(tmp, statePath, true);
        }

        public HouseholdData Find(string id) => Households.FirstOrDefault(h => h.Id == id?.Trim());

        /// <summary>A phone number (eight digits, optionally +47/0047, or 47 when a "+" came through the query as a space), an e-mail or a household id.</summary>
        public HouseholdData ByAuthCode(string code)
        {
            var c = Regex.Replace(code ?? "", @"\s", "");
            if (c.Length == 0) return null;
            var phone = Regex.Match(c, @"^(?:\+47|0047|47(?=\d{8}$))?(\d{8})$");
            return Households.FirstOrDefault(h => h.Id == c
                || (phone.Success && h.Phone == phone.Groups[1].Value)
                || string.Equals(h.Email, c, StringComparison.OrdinalIgnoreCase));
        }

        public Setup Setup(HouseholdData h) => new Setup(h, Profile(h.Id));

        public UserProfile Profile(string id)
        {
            lock (gate) return state.Profiles.TryGetValue(id, out var p) ? p : dataProfiles.GetValueOrDefault(id);
        }

        public void SaveProfile(string id, UserProfile p)
        {
            lock (gate) { state.Profiles[id] = p; Save(); }
        }

        public HouseholdData Linked(string sid, string provider)
        {
            lock (gate)
            {
                var l = state.Links.LastOrDefault(x => x.Sid == sid && x.Provider == provider);
                return l == null ? null : Find(l.HouseholdId);
            }
        }

        /// <summary>Makes a six-digit code for (sid, provider) and the household; replaces an earlier one.</summary>
        public string NewCode(string sid, string provider, HouseholdData h, string comment)
        {
            var code = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
            lock (gate)
            {
                state.Pending.RemoveAll(p => (p.Sid == sid && p.Provider == provider) || p.Expires < DateTime.UtcNow);
                state.Pending.Add(new Pending { Sid = sid, Provider = provider, HouseholdId = h.Id, Code = code, Comment = comment, Expires = DateTime.UtcNow.AddMinutes(30) });
                Save();
            }
            return code;
        }

        /// <summary>The right, unexpired code links (sid, provider) to its household.</summary>
        public HouseholdData Verify(string sid, string provider, string authCode, string token)
        {
            lock (gate)
            {
                var p = state.Pending.FirstOrDefault(x => x.Sid == sid && x.Provider == provider
                    && x.Code == (token ?? "").Trim() && x.Expires > DateTime.UtcNow);
                var byCode = ByAuthCode(authCode);
                if (p == null || (byCode != null && byCode.Id != p.HouseholdId)) return null;
                state.Pending.Remove(p);
                state.Links.RemoveAll(l => l.Sid == sid && l.Provider == provider);
                state.Links.Add(new Link { Sid = sid, Provider = provider, HouseholdId = p.HouseholdId, Comment = p.Comment, Linked = DateTime.UtcNow });
                Save();
                return Find(p.HouseholdId);
            }
        }

        /// <summary>"Sends" a message: one line on stdout and in outbox.log.</summary>
        public void Send(string line)
        {
            line = $"OUTBOX {DateTime.UtcNow:yyyy-MM-ddTHH:mm:ssZ} {line}";
            Console.WriteLine(line);
            lock (gate) File.AppendAllText(outboxPath, line + Environment.NewLine);
        }
    }
}
