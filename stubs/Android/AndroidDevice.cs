// Stands in for the Android phone's Java side that the game calls by name through AndroidJavaClass,
// AndroidJavaObject and AndroidJavaProxy: UnityPlayer.currentActivity (the activity with the native ad
// plug-in's calls, answering through the UnityAdCallback proxy), the metric plug-in's helper classes
// PlatformUtils, PreferenceUtils and Logger, the ad plug-in's dialog helper and android.widget.Toast
// (made only on the UI looper, as on a phone).
// Written from the game's calls: each answers plainly and logs what it was asked.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace AndroidStandIn
{
    [JavaClass("com.unity3d.player.UnityPlayer")]
    public static class UnityPlayer
    {
        public static readonly Activity currentActivity = new Activity();

        internal static void Log(string call, params object[] args) =>
            Debug.Log("ANDROID: " + call + "(" + string.Join(", ", args.Select(a => a is string[] s ? "[" + string.Join(", ", s) + "]" : a is Activity ? "activity" : a)) + ")");
    }

    /// <summary>
    /// The main thread's looper: runs posted work on a later frame of the frame loop. The game's own
    /// frames are not on it (Unity's thread is not Android's UI thread).
    /// </summary>
    public class Looper : MonoBehaviour
    {
        static Looper _main;

        public static bool OnLooper { get; private set; }

        public static void Post(Action work)
        {
            if (_main == null)
            {
                var go = new GameObject("AndroidLooper");
                DontDestroyOnLoad(go);
                _main = go.AddComponent<Looper>();
            }
            _main.StartCoroutine(Later(work));
        }

        static IEnumerator Later(Action work)
        {
            yield return null;
            OnLooper = true;
            try { work(); }
            finally { OnLooper = false; }
        }
    }

    /// <summary>
    /// The game's activity with its ad plug-in: banner, interstitial and rewarded ads of the device's cohort network,
    /// loaded once a callback is set, each shown ad closing on a later frame and loading again.
    /// </summary>
    public class Activity
    {
        readonly string _initTime = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
        readonly HashSet<string> _loaded = new HashSet<string>();
        AndroidJavaProxy _callback;

        string AdType(string kind) => (PlatformUtils.FbCohort ? "facebook_" : "admob_") + kind;

        void Report(string method, params object[] args) => _callback?.Invoke(method, args);

        void Load(string kind) => Looper.Post(() => { _loaded.Add(kind); Report("onLoaded", AdType(kind)); });

        /// <summary>
        /// An interstitial shown in place of a rewarded ad reports as the rewarded one it stands for.
        /// </summary>
        bool Show(string kind, string reportAs)
        {
            if (!_loaded.Remove(kind)) return false;
            Debug.Log("ANDROID: " + AdType(kind) + " ad impression");
            Looper.Post(() =>
            {
                if (reportAs == "rewarded") Report("onReward");
                Report("onClosed", AdType(reportAs));
                Load(kind);
            });
            return true;
        }

        public void setUnityAdCallback(AndroidJavaProxy callback)
        {
            UnityPlayer.Log("setUnityAdCallback", callback.javaInterfaceName);
            _callback = callback;
            foreach (var kind in new[] { "banner", "inter", "rewarded" }.Where(k => !_loaded.Contains(k)))
                Load(kind);
        }

        public bool isAdReady(string key)
        {
            UnityPlayer.Log("isAdReady", key);
            return _loaded.Contains(key.Replace("KEY_", "").ToLowerInvariant());
        }

        public void showRewarded(bool useInterstitial)
        {
            UnityPlayer.Log("showRewarded", useInterstitial);
            if (!Show("rewarded", "rewarded") && !(useInterstitial && Show("inter", "rewarded"))) Debug.Log("ANDROID: no ad ready");
        }

        public void showInter()
        {
            UnityPlayer.Log("showInter");
            if (!Show("inter", "inter")) Debug.Log("ANDROID: no ad ready");
        }

        public void showBanner() => UnityPlayer.Log("showBanner", _loaded.Contains("banner") ? "shown" : "not loaded");

        public void hideBanner() => UnityPlayer.Log("hideBanner");

        public string getInitTime()
        {
            UnityPlayer.Log("getInitTime");
            return _initTime;
        }

        public static void close(Activity activity) => UnityPlayer.Log("close", activity);

        public void runOnUiThread(AndroidJavaRunnable action) => Looper.Post(() => action());
    }

    [JavaClass("com.obterel.metric.helper.PlatformUtils")]
    public static class PlatformUtils
    {
        internal static bool FbCohort => SystemInfo.deviceUniqueIdentifier.Sum(c => c) % 2 == 1;

        public static bool isFbCohort(Activity activity)
        {
            UnityPlayer.Log("isFbCohort", activity);
            return FbCohort;
        }

        public static bool hasInternet(Activity activity)
        {
            UnityPlayer.Log("hasInternet", activity);
            return Application.internetReachability != NetworkReachability.NotReachable;
        }

        /// <summary>
        /// The stand-in device holds this game only.
        /// </summary>
        public static bool isPackageInstalled(Activity activity, string packageName)
        {
            UnityPlayer.Log("isPackageInstalled", activity, packageName);
            return packageName == Application.identifier;
        }

        public static string getDeviceId(Activity activity)
        {
            UnityPlayer.Log("getDeviceId", activity);
            return SystemInfo.deviceUniqueIdentifier;
        }
    }

    [JavaClass("com.obterel.metric.helper.PreferenceUtils")]
    public static class PreferenceUtils
    {
        /// <summary>
        /// The stand-in device's stored placements: one id per placement key.
        /// </summary>
        public static string getPlacementByKey(Activity activity, string key)
        {
            UnityPlayer.Log("getPlacementByKey", activity, key);
            return "android-" + key;
        }

        /// <summary>
        /// The stored ad mode: 2, AdMob then Facebook.
        /// </summary>
        public static int getAdMode(Activity activity)
        {
            UnityPlayer.Log("getAdMode", activity);
            return 2;
        }

        /// <summary>
        /// The trust check stays in force: the stand-in device is never a trusted client.
        /// </summary>
        public static bool isClientTrust(Activity activity)
        {
            UnityPlayer.Log("isClientTrust", activity);
            return false;
        }
    }

    [JavaClass("com.obterel.metric.helper.Logger")]
    public static class Logger
    {
        public static void logSessionEvent(Activity a, string sessionAll, string sessionDay, string numberDay) => UnityPlayer.Log("Logger.logSessionEvent", sessionAll, sessionDay, numberDay);
        public static void logGameRetention(Activity a) => UnityPlayer.Log("Logger.logGameRetention");
        public static void logFacebookEvent(string action) => UnityPlayer.Log("Logger.logFacebookEvent", action);
        public static void logAdEvent(Activity a, string[] fields) => UnityPlayer.Log("Logger.logAdEvent", fields);
        public static void logGameSession(Activity a, string type, string @event) => UnityPlayer.Log("Logger.logGameSession", type, @event);
        public static void logGameSession(Activity a, string type, string @event, string length) => UnityPlayer.Log("Logger.logGameSession", type, @event, length);
        public static void logLevelEvent(Activity a, int level, string @event) => UnityPlayer.Log("Logger.logLevelEvent", level, @event);
        public static void logLevelEvent(Activity a, string @event, int mission) => UnityPlayer.Log("Logger.logLevelEvent", @event, mission);
        public static void logGameEvent(Activity a, string action) => UnityPlayer.Log("Logger.logGameEvent", action);
        public static void logCrossPromoEvent(Activity a, string type, string @event, string appName, int level) => UnityPlayer.Log("Logger.logCrossPromoEvent", type, @event, appName, level);
        public static void logUnityCrash(Activity a, string type, string error, string stackTrace) => UnityPlayer.Log("Logger.logUnityCrash", type, error);
        public static void logFps(Activity a, int fps) => UnityPlayer.Log("Logger.logFps", fps);
    }

    /// <summary>
    /// The ad plug-in's dialog helper: shows a dialog whose two buttons, named after the listener's methods,
    /// call them by name and close the dialog.
    /// </summary>
    [JavaClass("com.galrotor.ext.ads.game.helper.PlatformUtils")]
    public static class DialogUtils
    {
        public static void showDialogPopup(Activity activity, AndroidJavaProxy listener, string message)
        {
            UnityPlayer.Log("showDialogPopup", activity, message);
            var dialog = new GameObject("AndroidDialog");
            UnityEngine.Object.DontDestroyOnLoad(dialog);
            GameObject Child(string name)
            {
                var go = new GameObject(name);
                go.transform.SetParent(dialog.transform);
                return go;
            }
            Child("Message").AddComponent<Text>().text = message;
            foreach (var method in new[] { "OnPositiveBtnClick", "OnNegativeBtnClick" })
                Child(method).AddComponent<Button>().onClick.AddListener(() =>
                {
                    UnityEngine.Object.Destroy(dialog);
                    listener.Invoke(method, new object[0]);
                });
        }
    }

    [JavaClass("android.widget.Toast")]
    public class Toast
    {
        readonly string _text;

        Toast(string text) { _text = text; }

        public static Toast makeText(Activity context, string text, int duration)
        {
            UnityPlayer.Log("Toast.makeText", context, text, duration);
            if (!Looper.OnLooper) throw new InvalidOperationException("Can't toast on a thread that has not called Looper.prepare()");
            return new Toast(text);
        }

        public void show() => Debug.Log("ANDROID: Toast: " + _text);
    }
}
