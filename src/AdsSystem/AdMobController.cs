using UnityEngine;

namespace AdsSystem
{
    public class AdMobController : IAdController
    {
        private AdIds _ids;
        public AD_SOURCE Source { get { return AD_SOURCE.ADMOB; } }

        public IAdBunner Banner { get; private set; }
        public IAdInterstitial Interstitial { get; private set; }
        public IAdReward Reward { get; private set; }

        public bool Disabled { get; set; }


        /// <summary>
        /// The setter writes through to Banner, Reward and Interstitial, so it must only be
        /// assigned after Init has filled all three.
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

        #region BaseMethods
        public void Init(AdIds ids) {
            if(Disabled) {
                InitDisabled();
            } else {
                InitEnabled(ids.CurrentAppID);
            }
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
            Reward = new AdMobReward();

            // A player who bought ad removal gets the placeholder banner and interstitial.
            if(Ads.AdsDisabled) {
                OnAdsDisabled();
            } else {
                OnAdsEnabled();
            }
        }

        /// <summary>
        /// Reward is left unchanged, so rewarded ads keep working after ads are removed.
        /// </summary>
        public void OnAdsDisabled() {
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
            Banner = new AdMobBanner();
            Interstitial = new AdMobInterstitial();
        }

        #endregion
    }
}
