/*
 * Controller for the UNITY source that hands out only AdDisable objects from Init, because both
 * the enabled and the disabled path end in InitDisabled. OnAdsEnabled later swaps in the Unity
 * banner and interstitial singletons, while the reward slot keeps whatever Init created.
 */
using UnityEngine;


namespace AdsSystem
{
    public class UnityAdsController : IAdController
    {
        private AdIds _ids;

        public AD_SOURCE Source { get { return AD_SOURCE.UNITY; } }
        public IAdBunner Banner { get; private set; }
        public IAdInterstitial Interstitial { get; private set; }
        public IAdReward Reward { get; private set; }

        /// <summary>
        /// The setter copies each slot's disabled flag onto the current ad objects, so Banner,
        /// Reward and Interstitial must already exist; Init assigns Ids only after creating them.
        /// </summary>
        public AdIds Ids
        {
            get { return _ids; }
            set
            {
                _ids = value;
                Banner.Disabled = _ids.BannerDisabled;
                Reward.Disabled = _ids.RewardDisabled;
                Interstitial.Disabled = _ids.InterstitialDisabled;
            }
        }
        public bool Disabled { get; set; }

        public void Init(AdIds ids)
        {
            if (Disabled)
                InitDisabled();
            else
                InitEnabled(ids.CurrentAppID, ids.TestMode);

            Ids = ids;
        }

        private void InitEnabled(string id, bool test)
        {
            InitDisabled();
        }

        private void InitDisabled()
        {
            Debug.Log(Source + ": " + "DISABLED");
            Reward = new AdDisableReward();
            Banner = new AdDisableBanner();
            Interstitial = new AdDisableInterstitial();
        }

        /// <summary>
        /// Only the banner and interstitial are replaced, and the rewarded object stays as it was.
        /// The banner is unsubscribed and disposed first so that its stored callbacks are dropped.
        /// </summary>
        public void OnAdsDisabled()
        {
            if (Banner != null)
            {
                Banner.Unsubscribe();
                Banner.Dispose();
            }
            Banner = new AdDisableBanner();

            if (Interstitial != null)
                Interstitial.Unsubscribe();

            Interstitial = new AdDisableInterstitial();
        }

        public void OnAdsEnabled()
        {
            Banner = UnityAdsBanner.Instance;
            Interstitial = UnityAdsInterstitial.Instance;
        }

    }
}
