// Stand-in for Xam.Plugins.Settings (Plugin.Settings): values persist as JSON in the phone's storage.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue, string fileName = null);
        bool GetValueOrDefault(string key, bool defaultValue, string fileName = null);
        bool AddOrUpdateValue(string key, string value, string fileName = null);
        bool AddOrUpdateValue(string key, bool value, string fileName = null);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new JsonFileSettings();

        private class JsonFileSettings : ISettings
        {
            private readonly object _lock = new object();

            /// <summary>
            /// Each fileName is its own JSON file in a Dinghy folder under the local application
            /// data folder, with null meaning settings.json. The library instead keeps values in
            /// each platform's own preference store.
            /// </summary>
            private static string File(string fileName) => Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Dinghy",
                (fileName ?? "settings") + ".json");

            private Dictionary<string, string> Load(string fileName)
            {
                var path = File(fileName);
                return System.IO.File.Exists(path)
                    ? JsonConvert.DeserializeObject<Dictionary<string, string>>(System.IO.File.ReadAllText(path))
                    : new Dictionary<string, string>();
            }

            public string GetValueOrDefault(string key, string defaultValue, string fileName = null)
            {
                lock (_lock)
                    return Load(fileName).TryGetValue(key, out var value) ? value : defaultValue;
            }

            public bool GetValueOrDefault(string key, bool defaultValue, string fileName = null)
            {
                return bool.TryParse(GetValueOrDefault(key, (string)null, fileName), out var value) ? value : defaultValue;
            }

            public bool AddOrUpdateValue(string key, string value, string fileName = null)
            {
                lock (_lock)
                {
                    var values = Load(fileName);
                    values[key] = value;
                    Directory.CreateDirectory(Path.GetDirectoryName(File(fileName)));
                    System.IO.File.WriteAllText(File(fileName), JsonConvert.SerializeObject(values, Formatting.Indented));
                    return true;
                }
            }

            public bool AddOrUpdateValue(string key, bool value, string fileName = null)
            {
                return AddOrUpdateValue(key, value.ToString(), fileName);
            }
        }
    }
}
