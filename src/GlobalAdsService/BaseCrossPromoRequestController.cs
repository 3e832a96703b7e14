/*
 * Adapts the static CrossPromo load events into per-request callbacks. The constructor subscribes
 * to the success and failure events for interstitials and video in-cuts. Each Request stores the
 * caller's callback, replacing any earlier one, and asks CrossPromo to load; the matching event
 * later calls that callback with true or false. Prepare calls pass straight through to CrossPromo.
 */
using CrossPromoSystem;
using System;

namespace GlobalAdsService
{
    public class BaseCrossPromoRequestController : ICrossPromoRequestController
    {
        private Action<bool> OnVideoInCutLoaded;
        private Action<bool> OnInterstitialLoaded;

        #region Ctor

        /// <summary>
        /// Each instance adds its own handlers, so two instances both react to every CrossPromo
        /// load event.
        /// </summary>
        public BaseCrossPromoRequestController()
        {
            CrossPromo.OnInterstitialLoaded += InterstitialLoaded;
            CrossPromo.OnInterstitialFailedLoad += InterstitialFailedLoaded;

            CrossPromo.OnVideoIncutLoaded += VideoInCutLoaded;
            CrossPromo.OnVideoInCutFailedLoad += VideoInCutFailedLoaded;
        }

        #endregion

        #region ICrossPromoRequestController

        public void PrepareVideoInCut(Action onPrepared)
        {
            CrossPromo.PrepareVideoInCut(onPrepared);
        }

        public void PrepareInterstitial(Action onPrepared)
        {
            CrossPromo.PrepareInterstitial(onPrepared);
        }

        /// <summary>
        /// The callback is not cleared after it fires, so a later video in-cut load event, even one
        /// not started here, calls it again.
        /// </summary>
        public void RequestVideoInCut(Action<bool> onLoaded)
        {
            OnVideoInCutLoaded = null;
            OnVideoInCutLoaded += onLoaded;
            CrossPromo.RequestVideoInCut();
        }

        /// <summary>
        /// Same replace-then-request pattern as for video in-cuts; only the latest caller hears the
        /// result.
        /// </summary>
        public void RequestInterstitial(Action<bool> onLoaded)
        {
            OnInterstitialLoaded = null;
            OnInterstitialLoaded += onLoaded;
            CrossPromo.RequestInterstitial();
        }

        #endregion

        #region InternalLogic

        private void InterstitialLoaded()
        {
            OnInterstitialLoaded?.Invoke(true);
        }

        private void VideoInCutLoaded()
        {
            OnVideoInCutLoaded?.Invoke(true);
        }

        private void InterstitialFailedLoaded()
        {
            OnInterstitialLoaded?.Invoke(false);
        }

        private void VideoInCutFailedLoaded()
        {
            OnVideoInCutLoaded?.Invoke(false);
        }
        
        #endregion
    }
}
