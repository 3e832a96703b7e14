using System;
using UnityEngine;

namespace CrossPromoSystem.Log
{
    public static class CrossPromoLogger
    {
        /// <summary>
        /// Starts with an empty handler, so the event is never null. Enums are passed as their
        /// names.
        /// </summary>
        public static event Action<string, string, string> OnLogTypedEventWithAppName = delegate (string t, string e, string a) { };

        public static void LogEvent(CROSS_TYPE type, CROSS_EVENT @event, string appName)
        {
            Debug.Log("CROSS PROMO: " + type + " : " + @event + " : " + appName);
            OnLogTypedEventWithAppName?.Invoke(type.ToString(), @event.ToString(), appName);
        }
    }
}
