/*
 * Typed properties over the platform's key-value settings store, each kept under its own property
 * name as the key. Every getter returns a fixed default until a value has been written. A setter
 * persists at once, with no caching in this class.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace Dinghy.Helpers
{
    /// <summary>
    /// The app's stored settings, kept by the platform's settings store.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// CrossSettings.Current is read on every access, so each get or set goes to the running
        /// platform's store.
        /// </summary>
        private static ISettings AppSettings => CrossSettings.Current;

        /// <summary>
        /// The version is kept as a string. "0" comes back until something is written.
        /// </summary>
        public static string CleanupCompletedVersion
        {
            get => AppSettings.GetValueOrDefault(nameof(CleanupCompletedVersion), "0");
            set => AppSettings.AddOrUpdateValue(nameof(CleanupCompletedVersion), value);
        }

        public static bool TriggerOnboarding
        {
            get => AppSettings.GetValueOrDefault(nameof(TriggerOnboarding), false);
            set => AppSettings.AddOrUpdateValue(nameof(TriggerOnboarding), value);
        }

        /// <summary>
        /// This flag defaults to true, unlike the others, so a fresh install reads true until code
        /// stores false.
        /// </summary>
        public static bool IsFirst
        {
            get => AppSettings.GetValueOrDefault(nameof(IsFirst), true);
            set => AppSettings.AddOrUpdateValue(nameof(IsFirst), value);
        }

        public static bool DebugEnabled
        {
            get => AppSettings.GetValueOrDefault(nameof(DebugEnabled), false);
            set => AppSettings.AddOrUpdateValue(nameof(DebugEnabled), value);
        }

        /// <summary>
        /// The built-in base applies only while nothing is stored. Once set, the stored value wins
        /// for all later reads, for this key and for MarketUserApiBase below.
        /// </summary>
        public static string DockApiBase
        {
            get => AppSettings.GetValueOrDefault(nameof(DockApiBase), "https://dock-api.example/api");
            set => AppSettings.AddOrUpdateValue(nameof(DockApiBase), value);
        }

        public static string MarketUserApiBase
        {
            get => AppSettings.GetValueOrDefault(nameof(MarketUserApiBase), "https://marketuser-api.example/api");
            set => AppSettings.AddOrUpdateValue(nameof(MarketUserApiBase), value);
        }
    }
}
