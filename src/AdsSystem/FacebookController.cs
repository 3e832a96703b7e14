/*
 * Chooses which Facebook ad objects back the banner, interstitial and reward slots. Init fills the
 * slots first: no-op objects when Disabled is set, otherwise the Facebook singletons. It then
 * assigns Ids, whose setter pushes the per-type disabled flags onto the slots. OnAdsDisabled swaps
 * the banner and interstitial for no-op objects and leaves the reward slot alone. OnAdsEnabled
 * puts the singletons back.
 */
using UnityEngine;

namespace AdsSystem
{
    public class FacebookController : IAdController
    {
        private AdIds _ids;
        public AD_SOURCE Source { get { return AD_SOURCE.FB; } }

        public IAdBunner Banner { get; private set; }
        public IAdInterstitial Interstitial { get; private set; }
        public IAdReward Reward { get; private set; }

        public bool Disabled { get; set; }


        public AdIds Ids
        {
            get { return _ids; }
            // The setter dereferences all three slots, so it throws a NullReferenceException if it
            // runs before Init has filled them. Slots replaced later by OnAdsDisabled or
            // OnAdsEnabled do not get these flags unless Ids is set again.
            set
            {
                _ids = value;
                Banner.Disabled = _ids.BannerDisabled;
                Reward.Disabled = _ids.RewardDisabled;
                Interstitial.Disabled = _ids.InterstitialDisabled;
            }
        }

        #region BaseMethods
        public void Init(AdIds ids) {
            if(Disabled) {
                InitDisabled();
            } else {
                InitEnabled(ids.CurrentAppID);
            }
            // Must come after the slot setup above, since the Ids setter writes to the slots.
            Ids = ids;
        }

        private void InitDisabled() {
            Debug.Log(Source + ": DISABLED");
            Banner = new AdDisableBanner();
            Interstitial = new AdDisableInterstitial();
            Reward = new AdDisableReward();
        }

        private void InitEnabled(string id) {
            Debug.Log(Source + ": INITED");
            Reward = CrossSceneSingelton<FacebookRewarded>.Instance;

            // The global Ads.AdsDisabled flag decides whether the banner and interstitial start as
            // no-op or live objects.
            if(Ads.AdsDisabled) {
                OnAdsDisabled();
            } else {
                OnAdsEnabled();
            }
        }

        public void OnAdsDisabled() {
            // The banner is unsubscribed and disposed before being replaced; the interstitial is
            // only unsubscribed.
            if(Banner != null) {
                Banner.Unsubscribe();
                Banner.Dispose();
            }
            Banner = new AdDisableBanner();
            if(Interstitial != null) {
                Interstitial.Unsubscribe();
            }
            Interstitial = new AdDisableInterstitial();
        }

        public void OnAdsEnabled() {
            Banner = CrossSceneSingelton<FacebookBanner>.Instance;
            Interstitial = CrossSceneSingelton<FacebookInterstitial>.Instance;
        }

        #endregion
    }
}
