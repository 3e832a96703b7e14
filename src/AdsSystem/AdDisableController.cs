/*
 * Controller with source NONE. Init logs once and fills the banner, interstitial and rewarded
 * slots with the no-op ad classes, so callers can use every slot without null checks. The enable
 * and disable hooks do nothing, and the ids are not read.
 */
using UnityEngine;

namespace AdsSystem
{
    public class AdDisableController : IAdController
    {
        public AD_SOURCE Source { get { return AD_SOURCE.NONE; } }

        public IAdBunner Banner { get; private set; }
        public IAdInterstitial Interstitial { get; private set; }
        public IAdReward Reward { get; private set; }

        public bool Disabled { get; set; }
        /// <summary>
        /// Init does not assign this property; it holds whatever the caller sets.
        /// </summary>
        public AdIds Ids { get; set; }
        #region BaseMethods

        public void Init(AdIds ids) {
            Debug.Log("Init disable ad");
            IAdBunner banner = new AdDisableBanner();
            IAdInterstitial interstitial = new AdDisableInterstitial();
            IAdReward rewardVideo = new AdDisableReward();

            Banner = banner;
            Interstitial = interstitial;
            Reward = rewardVideo;
        }

        public void OnAdsDisabled() {

        }

        public void OnAdsEnabled() {
        }
        #endregion
    }
}
