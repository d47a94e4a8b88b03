// Stand-in for the outside analytics service: each hit (page view, event, exception, timing) is
// appended as a line to analytics.log in the phone's storage instead of being sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Analytics
{
    public static class AnalyticsTracker
    {
        private static readonly object Lock = new object();

        public static void SendView(string screenName, IDictionary<uint, string> customDimensions = null)
        {
            var dimensions = customDimensions == null ? "" : " " + string.Join(" ", customDimensions.Select(d => $"cd{d.Key}={d.Value}"));
            Append($"view\t{screenName}{dimensions}");
        }

        public static void SendEvent(string category, string action, string label)
        {
            Append($"event\t{category}\t{action}\t{label}");
        }

        public static void SendException(string description, bool isFatal)
        {
            Append($"exception\t{description}\tfatal={isFatal}");
        }

        public static void SendTiming(string category, long milliseconds, string name)
        {
            Append($"timing\t{category}\t{milliseconds}\t{name}");
        }

        private static void Append(string line)
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Dinghy");
            lock (Lock)
            {
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, "analytics.log"), $"{DateTime.UtcNow:O}\t{line}\n");
            }
        }
    }
}
