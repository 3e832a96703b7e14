/*
 * Static front end that routes all ads through a single IronSource controller. Init creates the
 * controller with AdsConfig.IronSource and applies a saved ads-off choice. It then requests a
 * bottom smart banner (shown when its request completes), a rewarded ad and an interstitial, and
 * it runs only once. Every other member reads _ironsource, so Init must come first. The ads-off
 * choice lives in PlayerPrefs and persists across launches.
 */
using System;
using UnityEngine;

namespace AdsSystem
{
    public static class IronSourceAds
    {

        private static bool _inited = false;
        private static IAdController _ironsource;

        public static bool IsInterstitialLoaded { get { return _ironsource.Interstitial.IsLoaded; } }
        public static bool IsRewardLoaded { get { return _ironsource.Reward.IsLoaded; } }
        public static bool HasInternet { get { return SydaRo.Galrotor.HasInternet; } }
        public static bool AutoRequesting = false;
        /// <summary>
        /// Only the presence of the key counts: setting true stores 0 under it, and reading then
        /// gives true even though the stored number is 0; setting false deletes the key.
        /// </summary>
        public static bool AdsDisabled
        {
            get { return PlayerPrefs.HasKey("AdsDisabled"); }
            set
            {
                if (value)
                    PlayerPrefs.SetInt("AdsDisabled", 0);
                else
                    PlayerPrefs.DeleteKey("AdsDisabled");
            }
        }
        public static AdsRequestType RequestType = AdsRequestType.IRONSOURCE;


        public static void Init()
        {
            if (_inited) return;

            _ironsource = new IronSourceController();
            _ironsource.Init(AdsConfig.IronSource);

            // Restores a saved ads-off choice before any ad is requested.
            if (AdsDisabled) _ironsource.OnAdsDisabled();

            // The banner callback ignores its result and calls ShowBanner either way.
            RequestBanner(BannerSize.SMART_BANNER, BannerPosition.BOTTOM, (res) => { ShowBanner(); });
            RequestRewarded();
            RequestInterstitial();

            _inited = true;
        }

        //BANNER
        public static void ShowBanner(System.Action shownCalback = null, System.Action hidedCalback = null)
        {
            _ironsource.Banner.Show(shownCalback, hidedCalback);
        }
        public static void RequestBanner(BannerSize size = BannerSize.SMART_BANNER, BannerPosition position = BannerPosition.BOTTOM, System.Action<bool> loadedCallback = null)
        {
            _ironsource.Banner.Request(_ironsource.Ids.CurrentBannerID, size, position, loadedCallback);
        }

        //REWARD
        public static void ShowRewarded(System.Action shownCallback = null, System.Action closedCallback = null, System.Action watchedCallback = null)
        {
            // When the reward is loaded, a banner request is started first if no banner is loaded
            // or in flight; the reward's Show is called whether or not it is loaded.
            if (IsRewardLoaded) UpdateBanner();
            _ironsource.Reward.Show(shownCallback, closedCallback, watchedCallback);
        }
        public static void RequestRewarded(System.Action<bool> loadedCallback = null)
        {
            _ironsource.Reward.Request(_ironsource.Ids.CurrentRewardID, loadedCallback);
        }

        // INTERSTITIAL
        public static void ShowInterstitial(System.Action shownCalback = null, System.Action hidedCalback = null)
        {
            if (IsInterstitialLoaded) UpdateBanner();
            _ironsource.Interstitial.Show(shownCalback, hidedCalback);
        }
        public static void RequestInterstitial(System.Action<bool> loadedCallback = null)
        {
            _ironsource.Interstitial.Request(_ironsource.Ids.CurrentInterstitialID, loadedCallback);
        }

        // DISABLE / ENABLE
        public static void DisableAds()
        {
            // DisableAds and EnableAds are both guarded by the stored flag, so calling either one
            // twice notifies the controller only once.
            if (AdsDisabled)
                return;

            AdsDisabled = true;
            _ironsource.OnAdsDisabled();
        }
        public static void EnableAds()
        {
            if (!AdsDisabled)
                return;

            AdsDisabled = false;
            _ironsource.OnAdsEnabled();
        }

        // OTHER
        private static void UpdateBanner()
        {
            // Requests only when the banner is neither loaded nor in flight, so repeated
            // full-screen shows do not stack banner requests.
            if (!_ironsource.Banner.IsLoaded && !_ironsource.Banner.InRequesting)
                RequestBanner(BannerSize.SMART_BANNER, BannerPosition.BOTTOM, (res) => { ShowBanner(); });
        }
    }
}
