// Stand-in for the household data API ("Dock") and the market-user API: routes under {base}/v{n}{endpoint}, base http://127.0.0.1:PORT/api.
// Start: dotnet run --project stubs/DinghyServer -- --urls http://127.0.0.1:5080 --state <folder>
using System.Globalization;
using System.Text;
using Dinghy.Models;
using DinghyServer;
using Newtonsoft.Json;

var builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"])) builder.WebHost.UseUrls("http://127.0.0.1:5080");
builder.Logging.SetMinimumLevel(LogLevel.Warning).AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);
var store = new Store(Path.Combine(AppContext.BaseDirectory, "data"), builder.Configuration["state"] ?? "dinghy-state");
var app = builder.Build();
app.Use(async (ctx, next) =>
{
    await next();
    Console.WriteLine($"{ctx.Request.Method} {ctx.Request.Path}{ctx.Request.QueryString} -> {ctx.Response.StatusCode}");
});
var api = app.MapGroup("/api");

// ---- market-user API ----
api.MapGet("/v1/login", (HttpRequest r) =>
{
    var h = store.Linked(Q(r, "sid"), Q(r, "provider"));
    return h == null ? Error(404, "No household is linked to this sign-in") : Json(MarketUserHousehold.From(h));
});

api.MapGet("/v1/token", (HttpRequest r) =>
{
    var h = store.ByAuthCode(Q(r, "authCode"));
    if (h == null) return Error(403, "No household is registered with that phone number, e-mail or household id");
    if (!h.Subscription) return Error(409, "The household has no subscription");
    var code = store.NewCode(Q(r, "sid"), Q(r, "provider"), h, Q(r, "comment"));
    var text = Q(r, "isEnglish") == "false" ? $"Din Dinghy-kode er {code}" : $"Your Dinghy code is {code}";
    var to = h.Email != null && string.Equals(h.Email, Q(r, "authCode")?.Trim(), StringComparison.OrdinalIgnoreCase) ? "email " + h.Email : "sms +47" + h.Phone;
    store.Send($"to {to} (household {h.Id}): {text}");
    return Json(new RegisterToken());
});

api.MapGet("/v3/user", (HttpRequest r) =>
{
    var h = store.Verify(Q(r, "sid"), Q(r, "provider"), Q(r, "authCode"), Q(r, "token"));
    return h == null ? Error(403, "The verification code is not correct") : Json(MarketUserHousehold.From(h));
});

// ---- Dock API ----
api.MapGet("/v2/profile", (HttpRequest r) =>
{
    if (Household(r, out var h) is IResult e) return e;
    if (!h.MeterConnected) return Error(400, "The household's meter is not connected");
    var p = store.Profile(h.Id);
    return p == null ? Error(404, "The household has no profile yet", "456") : Json(p);
});

api.MapPut("/v2/profile", async (HttpRequest r) =>
{
    if (Household(r, out var h) is IResult e) return e;
    if (!h.MeterConnected) return Error(400, "The household's meter is not connected");
    UserProfile p;
    try { p = JsonConvert.DeserializeObject<UserProfile>(await new StreamReader(r.Body).ReadToEndAsync()); }
    catch (JsonException ex) { return Error(400, "Bad profile: " + ex.Message); }
    if (p == null) return Error(400, "Missing profile");
    p.heating ??= new HeatingOptions();
    store.SaveProfile(h.Id, p);
    return Json(p);
});

api.MapGet("/v1/consumption/{range}", (string range, HttpRequest r) =>
{
    if (Household(r, out var h) is IResult e) return e;
    var unit = Q(r, "unit") ?? "energy";
    if (unit != "cost" && unit != "energy") return Error(400, "unit must be cost or energy");
    if (Period(r, range, out var from, out var to) is IResult pe) return pe;
    Func<DateTime, DateTime> key = range switch { "year" => t => new DateTime(t.Year, t.Month, 1), "month" => t => t.Date, _ => t => t };
    var sums = new SortedDictionary<DateTime, double>();
    foreach (var (t, p) in Meter.Hours(store.Setup(h), from, to))
        sums[key(t)] = sums.GetValueOrDefault(key(t)) + (unit == "cost" ? p.Total * Meter.Price(store.Tariff, t) : p.Total);
    if (sums.Count == 0) return Error(404, $"No readings for household {h.Id} in {Label(from, range)}");
    return Json(new BaseConsumption
    {
        Consumption = sums.ToDictionary(x => x.Key, x => Math.Round(x.Value, 2)),
        RangeMinimum = Math.Round(sums.Values.Min(), 2),
        RangeMaximum = Math.Round(sums.Values.Max(), 2),
        Partial = to > Meter.End,
        Interval = range switch { "year" => 43830, "month" => 1440, _ => 60 }, // minutes per entry
    });
});

api.MapGet("/v1/breakdown/month", (HttpRequest r) =>
{
    if (Household(r, out var h) is IResult e) return e;
    if (Period(r, "month", out var from, out var to) is IResult pe) return pe;
    return Breakdown(r, h, from, to, $"Breakdown for {Label(from, "month")}");
});

api.MapGet("/v2/breakdown/week", (HttpRequest r) =>
{
    if (Household(r, out var h) is IResult e) return e;
    if (Period(r, "day", out var from, out var to) is IResult pe) return pe;
    return Breakdown(r, h, from.AddDays(-6), to, $"Breakdown for the week {from.AddDays(-6):yyyy-MM-dd} to {from:yyyy-MM-dd}");
});

api.MapGet("/v2/monthlyestimation", (HttpRequest r) =>
{
    if (Household(r, out var h) is IResult e) return e;
    if (Period(r, "month", out var from, out var to) is IResult pe) return pe;
    double cost = 0; int hours = 0;
    foreach (var (t, p) in Meter.Hours(store.Setup(h), from, to)) { cost += p.Total * Meter.Price(store.Tariff, t); hours++; }
    if (hours == 0) return Error(404, $"No readings for household {h.Id} in {Label(from, "month")}");
    return Json(new Estimation { Estimate = Math.Round(cost * (to - from).TotalHours / hours, 2) });
});

api.MapGet("/v1/comparison", (HttpRequest r) =>
{
    if (Household(r, out var h) is IResult e) return e;
    var mine = DailyAverage(h);
    if (mine == null) return Error(404, $"No readings for household {h.Id} in the last 30 days");
    var type = store.Setup(h).HouseType;
    var others = store.Households.Where(o => o.Id != h.Id)
        .Select(o => (type: store.Setup(o).HouseType, avg: DailyAverage(o))).Where(o => o.avg != null).ToList();
    var peers = others.Where(o => o.type == type).ToList();
    var group = peers.Count > 0 ? peers : others;
    double less = group.Count == 0 ? 0 : 100.0 * group.Count(o => o.avg < mine) / group.Count;
    int band = Math.Min(80, (int)(less / 20) * 20);
    return Json(new ComparisonObject
    {
        ComparedToPeerGroup = type.ToString(),
        AverageConsumption = Math.Round(mine.Value),
        AverageConsumptionAllOthers = others.Count == 0 ? 0 : Math.Round(others.Average(o => o.avg.Value)),
        AverageConsumptionOthersWithinPeerGroup = peers.Count == 0 ? 0 : Math.Round(peers.Average(o => o.avg.Value)),
        PercentileFrom = $"P_{band}",
        PercentileTo = $"P_{band + 20}",
    });
});

api.MapGet("/v1/news", () => Json(new NewsItems { Items = store.News.Items.OrderByDescending(n => n.TimePublished).ToList() }));
api.MapGet("/v1/message", () => Json(new MessageItems { Items = store.Messages.Items.OrderByDescending(m => m.TimePublished).ToList() }));

app.Run();

// ---- helpers ----
static string Q(HttpRequest r, string name) => r.Query.TryGetValue(name, out var v) ? v.ToString() : null;

static IResult Json(object o, int status = 200) =>
    Results.Text(JsonConvert.SerializeObject(o), "application/json; charset=utf-8", Encoding.UTF8, status);

static IResult Error(int status, string message, string code = null) =>
    Json(new { customStatusCode = code ?? status.ToString(CultureInfo.InvariantCulture), message }, status);

static string Label(DateTime from, string range) =>
    from.ToString(range == "year" ? "yyyy" : range == "month" ? "yyyy-MM" : "yyyy-MM-dd", CultureInfo.InvariantCulture);

/// <summary>The period [from, to) that year[, month[, day]] name; an IResult when they are missing or wrong.</summary>
static IResult Period(HttpRequest r, string range, out DateTime from, out DateTime to)
{
    from = to = default;
    if (range != "year" && range != "month" && range != "day") return Error(404, "Unknown range " + range);
    int.TryParse(Q(r, "year"), out var y); int.TryParse(Q(r, "month"), out var m); int.TryParse(Q(r, "day"), out var d);
    if (range == "year") { m = 1; d = 1; } else if (range == "month") d = 1;
    if (y < 1 || y > 9999 || m < 1 || m > 12 || d < 1 || d > DateTime.DaysInMonth(y, m)) return Error(400, "year, month or day is missing or not a date");
    from = new DateTime(y, m, d);
    to = range == "year" ? from.AddYears(1) : range == "month" ? from.AddMonths(1) : from.AddDays(1);
    return null;
}

IResult Household(HttpRequest r, out HouseholdData h)
{
    var id = Q(r, "householdId");
    h = store.Find(id);
    if (string.IsNullOrWhiteSpace(id)) return Error(400, "householdId is missing");
    return h == null ? Error(404, $"Unknown household {id}") : null;
}

IResult Breakdown(HttpRequest r, HouseholdData h, DateTime from, DateTime to, string title)
{
    bool cost = Q(r, "unit") == "cost";
    var sums = new double[5]; int hours = 0;
    foreach (var (t, p) in Meter.Hours(store.Setup(h), from, to))
    {
        double f = cost ? Meter.Price(store.Tariff, t) : 1;
        for (int i = 0; i < 5; i++) sums[i] += p[i] * f;
        hours++;
    }
    if (hours == 0) return Error(404, $"No readings for household {h.Id} from {from:yyyy-MM-dd} to {to.AddDays(-1):yyyy-MM-dd}");
    double total = sums.Sum();
    var values = Enumerable.Range(0, 5).Select(i => new EnergyCategory
    {
        Category = Parts.Categories[i], Usage = Math.Round(sums[i], 2), PercentOfTotalUsage = Math.Round(100 * sums[i] / total, 2),
    }).ToList();
    var top = values.OrderByDescending(v => v.Usage).First();
    return Json(new Breakdown
    {
        DateTime = from, Title = title, Values = values,
        Message = $"{top.Category} is the largest part ({top.PercentOfTotalUsage:0}%) of " + (cost ? $"{total:0} kr" : $"{total / 1000:0} kWh"),
    });
}

/// <summary>Average Wh per day over the household's last 30 days of readings; null without readings.</summary>
double? DailyAverage(HouseholdData h)
{
    double sum = 0; int hours = 0;
    foreach (var (_, p) in Meter.Hours(store.Setup(h), Meter.End.AddDays(-30), Meter.End)) { sum += p.Total; hours++; }
    return hours == 0 ? null : sum / hours * 24;
}
