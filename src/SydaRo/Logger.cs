/*
 * Forwards analytics and error events from the ads, cross-promo, rate-us, session and
 * error-tracking systems to a native Android logger object. Init resolves the current Unity
 * activity, creates the logger from ClassPath, and subscribes the static Log methods to those
 * systems' events. Each Log method returns early unless it runs on Android with Enabled set, so
 * ClassPath and Enabled must be set before Init. Most calls pass the activity as the first
 * argument to a static method on the native logger.
 */
using UnityEngine;
using AdsSystem;
using CrossPromoSystem.Log;
using SessionSystem;


namespace SydaRo
{
    public static class Logger
    {
        private static AndroidJavaClass _unityPlayerClass;
        private static AndroidJavaObject _unityActivity;
        private static AndroidJavaObject _logger;
        public static string ClassPath = "";
        
        /// <summary>
        /// Init and every Log method read this flag. Turning it off after Init silences the calls
        /// but leaves the event subscriptions in place.
        /// </summary>
        public static bool Enabled = false;

        /// <summary>
        /// The level is kept in PlayerPrefs so the last value survives restarts. It defaults to 1
        /// and is attached to cross-promo events.
        /// </summary>
        private static int _currentLevel
        {
            set => PlayerPrefs.SetInt("LOG_LEVEL_CURRENT", value);
            get => PlayerPrefs.GetInt("LOG_LEVEL_CURRENT", 1);
        }
        
        public static void Init()
        {
            // On this early return no events are subscribed, so nothing from the other systems
            // reaches the Log methods.
            if (Application.platform != RuntimePlatform.Android || !Enabled)
            {
                Debug.Log("Logger Disabled");
                return;
            }
            
            _unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            _unityActivity = _unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
            // For example, with ClassPath "a.b" the native class created is "a.b.helper.Logger".
            _logger = new AndroidJavaObject(ClassPath + ".helper.Logger");

            // Subscriptions are added with +=, so each call to Init that gets past the guard adds
            // another copy of every handler.
            AdsLogger.OnLogEventWithErrorAndPlacement += LogAdErrorAndPlacementEvent;
            AdsLogger.OnLogEventWithPlacement += LogAdWithPlacementEvent;
            CrossPromoLogger.OnLogTypedEventWithAppName += LogCrossEvent;
            UnityErrorTracker.Instance.OnLogError += LogErrorEvent;
            RateUsLogger.OnLogEvent += LogGameActionEvent;
            SessionLogger.OnLogEvent += LogSessionEvent;
            SessionLogger.OnLogRetentionEvent += LogGameRetentionEvent;
        }
        public static void LogSessionEvent(string sessionAllParam, string sessionDayParam, string numberDayParam)
        {
            if (Application.platform != RuntimePlatform.Android || !Enabled) return;
            _logger.CallStatic("logSessionEvent", _unityActivity, sessionAllParam, sessionDayParam, numberDayParam);
        }

        public static void LogGameRetentionEvent()
        {
            if (Application.platform != RuntimePlatform.Android || !Enabled) return;
            _logger.CallStatic("logGameRetention", _unityActivity);
        }
        
        public static void LogFacebookEvent(string action)
        {
            if (Application.platform != RuntimePlatform.Android || !Enabled) return;
            // Unlike the other calls, this one passes no activity, only the action string.
            _logger.CallStatic("logFacebookEvent", action);
        }

        public static void LogAdErrorAndPlacementEvent(string source, string adType, string adEvent, string eventMessage, string placementId)
        {
            if (Application.platform != RuntimePlatform.Android || !Enabled) return;
            
            // The fields are packed into one string array, so the native method receives the
            // activity and then a single array argument.
            _logger.CallStatic("logAdEvent", _unityActivity, new string[] {
                source.ToString(),
                adType.ToString(),
                adEvent.ToString(),
                eventMessage,
                placementId
            });
        }

        public static void LogGameSessionEvent(string type, string track, string @event)
        {
            if (Application.platform != RuntimePlatform.Android || !Enabled) return;

            _logger.CallStatic("logGameSession", _unityActivity, type.ToString(), @event.ToString());
        }

        public static void LogGameSessionEvent(string type, string track, string @event, string length)
        {
            if (Application.platform != RuntimePlatform.Android || !Enabled) return;

            // This uses the same native method name as the shorter overload, with length appended
            // as one more string argument.
            _logger.CallStatic("logGameSession", _unityActivity, type.ToString(), @event.ToString(), length.ToString());
        }

        public static void LogAdWithPlacementEvent(string source, string adType, string adEvent, string placementId)
        {
            if (Application.platform != RuntimePlatform.Android || !Enabled) return;

            _logger.CallStatic("logAdEvent", _unityActivity, new string[] {
                source.ToString(),
                adType.ToString(),
                adEvent.ToString(),
                placementId
            });
        }

        public static void LogLevelEvent(string gameEvent, int level)
        {
            // The level is stored before the platform check, so it is kept even when logging is
            // off or the app is not on Android. Later cross-promo events then report it.
            _currentLevel = level;
            if (Application.platform != RuntimePlatform.Android || !Enabled) return;
            _logger.CallStatic("logLevelEvent", _unityActivity, level, gameEvent);
        }
        
        public static void LogMissionEvent(string gameEvent, int mission)
        {
            if (Application.platform != RuntimePlatform.Android || !Enabled) return;
            _logger.CallStatic("logLevelEvent", _unityActivity, gameEvent, mission);
        }

        public static void LogGameActionEvent(string action)
        {
            if (Application.platform != RuntimePlatform.Android || !Enabled) return;
            _logger.CallStatic("logGameEvent", _unityActivity, action);
        }

        public static void LogCrossEvent(string type, string cross_event, string appName)
        {
            if (Application.platform != RuntimePlatform.Android || !Enabled) return;

            // _currentLevel is read from PlayerPrefs, giving the level last passed to
            // LogLevelEvent, or 1 if none was passed.
            _logger.CallStatic("logCrossPromoEvent", _unityActivity,
                type.ToString(),
                cross_event.ToString(),
                appName,
                _currentLevel);
        }

        public static void LogErrorEvent(string type, string error, string stackTrace)
        {
            // This is fed by UnityErrorTracker.OnLogError, which already drops repeated stack
            // traces.
            if (Application.platform != RuntimePlatform.Android || !Enabled) return;

            _logger.CallStatic("logUnityCrash", _unityActivity,
                type.ToString(),
                error,
                stackTrace);
        }

        public static void LogFpsEvent(int fps)
        {
            if (Application.platform != RuntimePlatform.Android || !Enabled) return;

            _logger.CallStatic("logFps", _unityActivity, fps );
        }
    }
}
