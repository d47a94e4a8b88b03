/*
 * Runs one-off migration steps chosen by the last completed cleanup version stored in Settings,
 * then records the new version so they are not repeated.
 */
using System.Linq;

namespace Dinghy.Helpers
{
    public static class CleanupHelper
    {
        public static void RunCleanup(string version)
        {
            // "0" clears logins and falls through to the onboarding step, "1.1" only triggers
            // onboarding, and "2.2.0" or any other value does nothing; both working paths end at
            // "2.2.0".
            switch (version)
            {
                case "0": //Runs first time on update from before 1.1 to always be run once
                    CleanUserLogin();
                    Settings.CleanupCompletedVersion = "1.1";
                    break;
                case "1.1":
                    break;
                case "2.2.0":
                    return;
                default:
                    return;
            }

            Settings.TriggerOnboarding = true;
            Settings.CleanupCompletedVersion = "2.2.0";
        }

        public static string LastCompletedCleanup()
        {
            return Settings.CleanupCompletedVersion;
        }

        public static void CleanUserLogin()
        {
            Settings.IsFirst = true;

            foreach (var user in App.PCA.Users)
            {
                App.PCA.Remove(user);
            }
        }
    }
}
