/*
 * Static entry point that sets up the Android helper bridges and the ad placement ids once. Init
 * points Utils and Logger at the same native package prefix, enables both and initializes them. It
 * then fills AdsConfig with placement ids that it reads back through Utils, so Utils.Init must run
 * before SetUpAdIds. Later calls to Init return early through _inited.
 */
using AdsSystem;
using UnityEngine;

namespace SydaRo
{
    public static class Galrotor
    {
        static bool _inited = false;
        private static string classPath = "";

        /// <summary>
        /// This delegates to Utils, so off Android, or with Utils disabled, the answer is a random
        /// bool.
        /// </summary>
        public static bool HasInternet => Utils.HasInternet();
        public static bool EnableLogger { set => Logger.Enabled = value; }
        public static bool EnableUtils { set => Utils.Enabled = value; }

        public static void Init()
        {
            if (_inited) return;

            Utils.ClassPath = "com.obterel.metric";
            Logger.ClassPath = "com.obterel.metric";

            EnableUtils = true;
            EnableLogger = true;
            Logger.Init();
            Utils.Init();
            SetUpAdIds();
            
            _inited = true;
        }
        
        public static void SetUpAdIds()
        {
            // Off Android, the AdsConfig ids and the request type are left as they were.
            if (Application.platform != RuntimePlatform.Android) return;

            Ads.RequestType = GetAdRequestType();
            
            // Each key is passed to the native preference helper, and the returned string becomes
            // the Android placement id for that slot.
            AdsConfig.AdMob.RewardPlatformID.AndroidId = GetPlacementByKey("admob_rewarded");
            AdsConfig.AdMob.InterstitialPlatformID.AndroidId = GetPlacementByKey("admob_inter");
            AdsConfig.AdMob.BannerPlatformID.AndroidId = GetPlacementByKey("admob_banner");

            AdsConfig.Facebook.BannerPlatformID.AndroidId = GetPlacementByKey("facebook_banner");
            AdsConfig.Facebook.InterstitialPlatformID.AndroidId = GetPlacementByKey("facebook_inter");
            AdsConfig.Facebook.RewardPlatformID.AndroidId = GetPlacementByKey("facebook_rewarded");
        }
        
        public static string GetPlacementByKey(string key)
        {
            return Utils.GetPlacementByKey(key);
        }
        
        public static AdsRequestType GetAdRequestType()
        {
            return Utils.GetAdRequestType();
        }

        /// <summary>
        /// Maps the Utils cohort flag to FB when it is true and to ADMOB otherwise.
        /// </summary>
        public static AD_SOURCE Cohort
        {
            get
            {
                Debug.Log("Cohort: " +(Utils.IsFbCohort() ? "Facebook" : "Admob"));
                return Utils.IsFbCohort() ? AD_SOURCE.FB : AD_SOURCE.ADMOB;
            }
        }
    }
}
