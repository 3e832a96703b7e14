/*
 * Fills the IronSource banner, interstitial and reward slots. Init installs the no-op ad objects
 * whether or not Disabled is set, because the enabled path also calls InitDisabled. Only
 * OnAdsEnabled installs the IronSource banner and interstitial, and those answer every request
 * with false. Assigning Ids here does not push any disabled flags onto the slots.
 */
using UnityEngine;

namespace AdsSystem {
    public class IronSourceController : IAdController {
        public AD_SOURCE Source { get { return AD_SOURCE.IRONSOURCE; } }

        public IAdBunner Banner { get; private set; }
        public IAdInterstitial Interstitial { get; private set; }
        public IAdReward Reward { get; private set; }

        public AdIds Ids { get; set; }
        public bool Disabled { get; set; }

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
           InitDisabled();
        }

        /// <summary>
        /// The banner is unsubscribed and disposed before being replaced; the interstitial is only
        /// unsubscribed. Reward is left as it was.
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
            Banner = new IronSourceBanner();
            Interstitial = new IronSourceInterstitial();
        }
        #endregion
    }
}
