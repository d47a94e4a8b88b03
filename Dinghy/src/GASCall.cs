/*
 * Thin wrappers that pass page views, events, exceptions and timings to AnalyticsTracker with
 * their values unchanged. The one exception is the event category, which is sent as the
 * GAEventCategory member's name: ButtonPress becomes the string "ButtonPress". GAEventCategory
 * lists the three categories an event can carry.
 */
using System.Collections.Generic;
using Analytics;

namespace Dinghy
{
    public enum GAEventCategory
    {
        ButtonPress,
        Scroll,
        UserEngagement
    }

    /// <summary>
    /// Forwards page views, events, exceptions and timings to the analytics service.
    /// </summary>
    public static class GASCall
    {
        public static void Track_App_Page(string pageName, Dictionary<uint, string> customDimensions = null)
        {
            // The customDimensions argument is passed on as given, null included.
            AnalyticsTracker.SendView(pageName, customDimensions);
        }

        public static void Track_App_Event(GAEventCategory category, string action, string label)
        {
            AnalyticsTracker.SendEvent(category.ToString(), action, label);
        }

        public static void Track_App_Exception(string description, bool isFatal)
        {
            AnalyticsTracker.SendException(description, isFatal);
        }

        public static void Track_User_Timing(string category, long milliseconds, string name)
        {
            AnalyticsTracker.SendTiming(category, milliseconds, name);
        }
    }
}
