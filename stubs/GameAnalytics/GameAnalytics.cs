// Stand-in for GameAnalytics (analytics service SDK): keeps the design events it was sent, in order.
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        /// <summary>
        /// Event ids with their value (null when sent without one), in the order sent.
        /// </summary>
        public static readonly List<KeyValuePair<string, float?>> Events = new List<KeyValuePair<string, float?>>();

        public static void NewDesignEvent(string eventName)
        {
            Events.Add(new KeyValuePair<string, float?>(eventName, null));
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Events.Add(new KeyValuePair<string, float?>(eventName, eventValue));
        }
    }
}
