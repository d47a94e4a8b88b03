// Stand-in for the household data API ("Dock") and the market-user API: households and the computed meter model.
using Dinghy.Models;

namespace DinghyServer
{
    /// <summary>One household of data/households.json.</summary>
    public class HouseholdData
    {
        public string Id { get; set; }
        public string MeterId { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string PostCode { get; set; }
        public string City { get; set; }
        public string County { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public bool Subscription { get; set; }
        public bool MeterConnected { get; set; }
        public ModelParams Model { get; set; }
    }

    /// <summary>Meter model parameters; the saved profile overrides heating, residents, cars and cooking.</summary>
    public class ModelParams
    {
        public HousingTypeEnum HouseType { get; set; }
        public double HeatLossWPerK { get; set; }
        public double BaseW { get; set; }
        public int Residents { get; set; }
        public double AppliancesKWhDay { get; set; }
        public double LightingW { get; set; }
        public double ElectricHeatShare { get; set; }
        public int ElCars { get; set; }
    }

    public class Tariff
    {
        public double DayKrPerKWh { get; set; }
        public double NightKrPerKWh { get; set; }
        public int DayFromHour { get; set; }
        public int DayToHour { get; set; }
    }

    /// <summary>One hour of a household's consumption (Wh), split into the breakdown categories.</summary>
    public struct Parts
    {
        public double Heating, Water, Appliances, Lighting, Other;
        public double Total => Heating + Water + Appliances + Lighting + Other;
        public double this[int i] => i switch { 0 => Heating, 1 => Water, 2 => Appliances, 3 => Lighting, _ => Other };
        public static readonly string[] Categories = { "heating", "water_heating", "appliances", "lighting", "other" };
    }

    /// <summary>A household's effective model: its parameters with its profile applied.</summary>
    public class Setup
    {
        public string Id;
        public HousingTypeEnum HouseType;
        public double HeatLoss, HeatShare, BaseW, AppliancesWhDay, LightingW;
        public int Residents, ElCars;
        public bool Connected;

        public Setup(HouseholdData h, UserProfile p)
        {
            var m = h.Model;
            Id = h.Id; Connected = h.MeterConnected;
            HouseType = p != null && p.houseType != HousingTypeEnum.Empty ? p.houseType : m.HouseType;
            HeatLoss = m.HeatLossWPerK; BaseW = m.BaseW; LightingW = m.LightingW;
            Residents = p != null && p.numberOfResidents > 0 ? p.numberOfResidents : m.Residents;
            ElCars = p?.numberOfElCars ?? m.ElCars;
            HeatShare = p != null && p.mainHeating != HeatingTypeEnum.Empty ? ElectricShare(p) : m.ElectricHeatShare;
            AppliancesWhDay = m.AppliancesKWhDay * 1000 + (p?.cooking == CookingTypeEnum.Gas ? 0 : 800);
        }

        /// <summary>The part of the heat demand that the meter sees, from the profile's heating.</summary>
        static double ElectricShare(UserProfile p)
        {
            var o = p.heating ?? new HeatingOptions();
            switch (p.mainHeating)
            {
                case HeatingTypeEnum.ElectricRadiators:
                case HeatingTypeEnum.HeatingCables:
                    return o.HeatPump ? 0.7 : o.WoodBurningStove || o.PelletStove ? 0.85 : 1.0;
                case HeatingTypeEnum.HeatPump:
                    return 0.4;
                default:
                    return o.ElectricRadiators || o.HeatingCables ? 0.3 : 0.12;
            }
        }
    }

    public static class Meter
    {
        public static readonly DateTime Start = new DateTime(2017, 1, 1);
        /// <summary>Readings run to the end of yesterday (UTC); End is exclusive.</summary>
        public static DateTime End => DateTime.SpecifyKind(DateTime.UtcNow.Date, DateTimeKind.Unspecified);
        const int LocalOffset = 1; // Norwegian standard time
        // Mean outdoor temperature per month (°C, eastern Norway).
        static readonly double[] MonthTemp = { -4.3, -4.0, -0.2, 4.5, 10.8, 15.2, 16.4, 15.2, 10.8, 6.3, 0.7, -3.1 };
        // Daily shapes by local hour (mean 1 after normalising).
        static readonly double[] WaterShape = Norm(0.2, 0.1, 0.1, 0.1, 0.2, 0.6, 2.2, 3.0, 2.0, 1.0, 0.7, 0.6, 0.7, 0.6, 0.6, 0.8, 1.0, 1.3, 1.6, 1.8, 2.0, 1.8, 1.0, 0.5);
        static readonly double[] ApplShape = Norm(0.4, 0.3, 0.3, 0.3, 0.3, 0.4, 0.8, 1.2, 1.0, 0.8, 0.8, 0.9, 1.0, 0.9, 0.9, 1.1, 1.6, 2.2, 2.0, 1.7, 1.6, 1.4, 1.0, 0.6);
        static readonly double[] Occupancy = { 0.1, 0, 0, 0, 0, 0.2, 0.8, 0.9, 0.5, 0.3, 0.3, 0.3, 0.3, 0.3, 0.4, 0.6, 0.9, 1, 1, 1, 1, 1, 0.8, 0.4 };

        static double[] Norm(params double[] v) { var m = v.Average(); return v.Select(x => x / m).ToArray(); }

        static ulong Fnv(string s) { ulong h = 14695981039346656037; foreach (var c in s) { h ^= c; h *= 1099511628211; } return h; }

        /// <summary>Deterministic noise in [0, 1) for (key, index, salt).</summary>
        public static double Noise(string key, long n, int salt)
        {
            ulong x = Fnv(key) ^ ((ulong)n * 0x9E3779B97F4A7C15UL) ^ ((ulong)salt * 0xD1B54A32D192ED03UL);
            x = (x ^ (x >> 30)) * 0xBF58476D1CE4E5B9UL; x = (x ^ (x >> 27)) * 0x94D049BB133111EBUL; x ^= x >> 31;
            return (x >> 11) * (1.0 / (1UL << 53));
        }

        /// <summary>Outdoor temperature for a UTC hour: monthly curve, a daily cycle and shared day-to-day weather.</summary>
        public static double Temperature(DateTime t)
        {
            var local = t.AddHours(LocalOffset);
            double m = (local.DayOfYear - 15.5) / 30.44;
            int i = (int)Math.Floor(m); double f = m - i;
            double mean = MonthTemp[(i + 12) % 12] * (1 - f) + MonthTemp[(i + 13) % 12] * f;
            long day = (long)(local - Start).TotalDays;
            double weather = (Noise("weather", day, 1) + Noise("weather", day - 1, 1) + Noise("weather", day - 2, 1)) / 3 - 0.5;
            return mean + 2.5 * Math.Cos(2 * Math.PI * (local.Hour - 15) / 24) + 14 * weather;
        }

        static bool Dark(DateTime local)
        {
            double len = 12 + 6.3 * Math.Sin(2 * Math.PI * (local.DayOfYear - 80) / 365.25), h = local.Hour + 0.5;
            return h < 12.3 - len / 2 || h > 12.3 + len / 2;
        }

        /// <summary>Wh used in the hour starting at UTC time t.</summary>
        public static Parts Hour(Setup s, DateTime t)
        {
            var local = t.AddHours(LocalOffset);
            int lh = local.Hour;
            long hour = (long)(t - Start).TotalHours, day = hour / 24;
            bool weekend = local.DayOfWeek == DayOfWeek.Saturday || local.DayOfWeek == DayOfWeek.Sunday;
            double jitter = (0.85 + 0.3 * Noise(s.Id, day, 2)) * (0.9 + 0.2 * Noise(s.Id, hour, 3));
            double night = lh >= 23 || lh < 5 ? 0.85 : 1.0;
            var p = new Parts
            {
                Heating = s.HeatLoss * Math.Max(0, 17 - Temperature(t)) * s.HeatShare * night,
                Water = (800 + 1700.0 * s.Residents) / 24 * WaterShape[lh],
                Appliances = s.AppliancesWhDay / 24 * ApplShape[lh] * (weekend ? 1.15 : 1),
                Lighting = Dark(local) ? s.LightingW * Occupancy[lh] : 0,
                Other = s.BaseW + (lh >= 23 || lh < 5 ? s.ElCars * 1100 : 0),
            };
            p.Heating *= 0.93 + 0.14 * Noise(s.Id, day, 4);
            p.Water *= jitter; p.Appliances *= jitter; p.Lighting *= jitter; p.Other *= 0.95 + 0.1 * Noise(s.Id, hour, 5);
            return p;
        }

        public static double Price(Tariff tf, DateTime t)
        {
            int lh = t.AddHours(LocalOffset).Hour;
            return (lh >= tf.DayFromHour && lh < tf.DayToHour ? tf.DayKrPerKWh : tf.NightKrPerKWh) / 1000.0;
        }

        /// <summary>Every hour with a reading in [from, to): the meter must be connected.</summary>
        public static IEnumerable<(DateTime t, Parts p)> Hours(Setup s, DateTime from, DateTime to)
        {
            if (!s.Connected) yield break;
            if (from < Start) from = Start;
            var end = End; if (to > end) to = end;
            for (var t = from; t < to; t = t.AddHours(1)) yield return (t, Hour(s, t));
        }
    }
}
