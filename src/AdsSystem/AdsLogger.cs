/*
 * Sends ad lifecycle events to the Unity console and to three static events, one per overload, so
 * a listener subscribes to the event that matches the detail it needs. Enum arguments are turned
 * into their names with ToString before they are passed to listeners.
 */
using UnityEngine;

namespace AdsSystem
{
    public delegate void AdsEventHandler(string adSource, string type, string @event);
    public delegate void AdsEventHandlerWithPlacement(string adSource, string type, string @event, string placementId);
    public delegate void AdsEventHandlerWithError(string adSource, string type, string @event, string error, string placementId);

    public static class AdsLogger
    {
        /// <summary>
        /// Each event starts with an empty handler, so raising it with no subscribers does nothing
        /// rather than failing.
        /// </summary>
        public static event AdsEventHandler OnLogEvent = delegate (string adSource, string type, string @event) { };
        public static event AdsEventHandlerWithPlacement OnLogEventWithPlacement = delegate (string adSource, string type, string @event, string placementId) { };
        public static event AdsEventHandlerWithError OnLogEventWithErrorAndPlacement = delegate (string adSource, string type, string @event, string error, string placementId) { };

        /// <summary>
        /// Raises only OnLogEvent; listeners of the placement or error events do not hear calls to
        /// this overload.
        /// </summary>
        public static void LogEvent(AD_SOURCE source, AD_TYPE type, AD_EVENT @event)
        {
            LocalLog(source + ": " + type + " : " + @event);
            OnLogEvent?.Invoke(source.ToString(), type.ToString(), @event.ToString());
        }

        public static void LogEvent(AD_SOURCE source, AD_TYPE type, AD_EVENT @event, string placementId)
        {

            LocalLog(source + ": " + type + " : " + @event);
            OnLogEventWithPlacement?.Invoke(source.ToString(), type.ToString(), @event.ToString(), placementId);
        }

        /// <summary>
        /// Only this overload puts the error text into the console line, appended after " = ".
        /// </summary>
        public static void LogEvent(AD_SOURCE source, AD_TYPE type, AD_EVENT @event, string error, string placementId)
        {
            LocalLog(source + ": " + type + " : " + @event + " = " + error);
            OnLogEventWithErrorAndPlacement?.Invoke(source.ToString(), type.ToString(), @event.ToString(), error, placementId);
        }

        private static void LocalLog(string massage)
        {
            Debug.Log(massage);
        }
    }
}
