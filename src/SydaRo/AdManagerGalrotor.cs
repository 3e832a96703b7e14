/*
 * Controls ads by calling Java methods on the Unity Android activity through JNI. Init fetches
 * UnityPlayer.currentActivity once and registers AdListener on it with setUnityAdCallback; every
 * show, hide and readiness call then invokes a named method on that activity. Off Android, every
 * call returns early and readiness is false.
 */
using UnityEngine;

namespace SydaRo
{
    public static class AdManagerGalrotor
    {
        static readonly string KEY_BANNER = "KEY_BANNER";
        static readonly string KEY_INTER = "KEY_INTER";
        static readonly string KEY_REWARDED = "KEY_REWARDED";

        static bool _inited = false;
        static AndroidJavaClass _unityPlayerClass;
        static AndroidJavaObject _unityActivity;

        public static bool IsBannerReady { get { return IsReady(KEY_BANNER); } }
        public static bool IsRewardedReady { get { return IsReady(KEY_REWARDED); } }
        public static bool IsInterstitialReady { get { return IsReady(KEY_INTER); } }
        public static UnityAdListener AdListener;

        static bool _enabled
        {
            get { return Application.platform == RuntimePlatform.Android; }
        }

        public static void Init()
        {
            // AdListener is replaced on every call, but only the listener from the first Android
            // call reaches the activity, because later calls return at the _inited check.
            AdListener = new UnityAdListener();

            if (_enabled)
            {
                if (_inited)
                    return;


                _unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                _unityActivity = _unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
                _unityActivity.Call("setUnityAdCallback", AdListener);
                _inited = true;
                
            }
        }

        private static bool IsReady(string key)
        {
            // The activity is checked before the JNI call, so readiness is false rather than an
            // exception before Init.
            return _unityActivity != null && _enabled &&
                   _unityActivity.Call<bool>("isAdReady", key);
        }

        public static void ShowReward(bool useInterstitial)
        {
            if (!_enabled)
            {
                return;
            }
            Debug.Log("ADS: TRY SHOW REWARDED");
            // On Android these calls need Init first: _unityActivity is null until then, and
            // calling on it throws NullReferenceException.
            _unityActivity.Call("showRewarded", useInterstitial);
        }
        
        public static void ShowBanner()
        {
            if (!_enabled)
            {
                return;
            }
            Debug.Log("ADS: TRY SHOW BANNER");
            _unityActivity.Call("showBanner");
        }
        
        public static void ShowInterstitial()
        {
            if (!_enabled)
            {
                return;
            }
            Debug.Log("ADS: TRY SHOW INERSTITIAL");
            _unityActivity.Call("showInter");
        }

        public static void HideBannerAd()
        {
            if (!_enabled)
            {
                return;
            }
            Debug.Log("ADS: TRY HIDE BANNER");
            _unityActivity.Call("hideBanner");
        }
    }
}
