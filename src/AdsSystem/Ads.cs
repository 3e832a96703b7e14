using System;
using UnityEngine;

namespace AdsSystem
{
    /// <summary>
    /// Static facade over the AdMob and Facebook controllers. One banner, one interstitial and one
    /// rewarded requester try the networks in the order RequestType gives. Before Init the
    /// requesters have no networks, so requests and shows do nothing; DisableAds and EnableAds
    /// act on the controllers and need Init first.
    /// </summary>
    public static class Ads
    {
        private static bool _inited = false;
        private static AdsRequestType _requestType = AdsRequestType.FACEBOOK_ADMOB;

        private static IBannerRequester _bannerRequester = new DefauldBannerRequester();
        private static IInterstitialRequester _interstitialRequester = new DefauldInterstitialRequester();
        private static IRewardRequester _rewardRequester = new DefauldRewardRequester();

        public static IAdController AdMob { get; private set; }
        public static IAdController Facebook { get; private set; }

        /// <summary>
        /// Ask the ad that the last sequence request chose; false before any request.
        /// </summary>
        public static bool IsInterstitialLoaded { get { return _interstitialRequester.CurrentInterstitial != null && _interstitialRequester.CurrentInterstitial.IsLoaded; } }
        public static bool IsRewardLoaded { get { return _rewardRequester.CurrentReward != null && _rewardRequester.CurrentReward.IsLoaded; } }
        public static IAdController CurrentInterstitialController { get { return _interstitialRequester.CurrentController; } }
        public static IAdController CurrentRewardedController { get { return _rewardRequester.CurrentController; } }

        /// <summary>
        /// Saved as IronSourceAds saves it: the flag is the presence of the key.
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

        /// <summary>
        /// The network order of the requesters. Setting it after Init applies the order at once;
        /// Init applies the one set before it.
        /// </summary>
        public static AdsRequestType RequestType
        {
            get { return _requestType; }
            set
            {
                _requestType = value;
                if (_inited)
                    RequestTypeController.SetRequest(_requestType, _bannerRequester, _interstitialRequester, _rewardRequester);
            }
        }

        public static void Init()
        {
            if (_inited) return;

            // Each controller reads AdsDisabled in its Init, so the saved disable gives the
            // placeholder banner and interstitial from the start.
            AdMob = new AdMobController();
            AdMob.Init(AdsConfig.AdMob);
            Facebook = new FacebookController();
            Facebook.Init(AdsConfig.Facebook);

            _inited = true;
            RequestType = _requestType;
        }

        //BANNER
        public static void RequestBanner(BannerSize size = BannerSize.SMART_BANNER, BannerPosition position = BannerPosition.BOTTOM, Action<bool> loadedCallback = null)
        {
            _bannerRequester.Request(size, position, loadedCallback);
        }
        public static void ShowBanner(Action shownCalback = null, Action hidedCalback = null)
        {
            _bannerRequester.Show(shownCalback, hidedCalback);
        }
        public static void HideBanner()
        {
            _bannerRequester.Hide();
        }

        // INTERSTITIAL
        public static void RequestInterstitial(Action<bool> loadedCallback = null)
        {
            _interstitialRequester.Request(loadedCallback);
        }
        public static void RequestInterstitial(string id, IAdController adController, Action<bool> loadedCallback = null)
        {
            _interstitialRequester.Request(id, adController, loadedCallback);
        }
        public static void ShowInterstitial(Action shownCalback = null, Action hidedCalback = null)
        {
            if (IsInterstitialLoaded) UpdateBanner(CurrentInterstitialController);
            _interstitialRequester.Show(shownCalback, hidedCalback);
        }
        public static void ShowInterstitial(IAdController adController, Action shownCalback = null, Action hidedCalback = null)
        {
            if (adController != null && adController.Interstitial.IsLoaded) UpdateBanner(adController);
            _interstitialRequester.Show(adController, shownCalback, hidedCalback);
        }

        //REWARD
        public static void RequestRewarded(Action<bool> loadedCallback = null)
        {
            _rewardRequester.Request(loadedCallback);
        }
        public static void ShowRewarded(Action shownCallback = null, Action closedCallback = null, Action watchedCallback = null)
        {
            if (IsRewardLoaded) UpdateBanner(CurrentRewardedController);
            _rewardRequester.Show(shownCallback, closedCallback, watchedCallback);
        }

        // DISABLE / ENABLE
        public static void DisableAds()
        {
            if (AdsDisabled)
                return;

            AdsDisabled = true;
            AdMob.OnAdsDisabled();
            Facebook.OnAdsDisabled();
        }
        public static void EnableAds()
        {
            if (!AdsDisabled)
                return;

            AdsDisabled = false;
            AdMob.OnAdsEnabled();
            Facebook.OnAdsEnabled();
        }

        // OTHER
        /// <summary>
        /// Tells the banner requester which network is about to show a full-screen ad.
        /// </summary>
        private static void UpdateBanner(IAdController showing)
        {
            _bannerRequester.UpdateBanner(showing.Source);
        }
    }
}
