/*
 * Adapts CrossPromo's static show and close events into callbacks for the latest Show call of each
 * kind. The constructor subscribes once. ShowInterstitial and ShowVideoInCut replace the stored
 * pair of callbacks before asking CrossPromo to show. The Close methods ask CrossPromo to hide
 * without touching the stored callbacks, so the close callback still depends on CrossPromo raising
 * its close event.
 */
using CrossPromoSystem;
using System;

namespace GlobalAdsService
{
    public class BaseCrossPromoShowController : ICrossPromoShowController
    {
        private Action OnInterstitialShown;
        private Action OnVideoInCutShown;
        private Action OnInterstitialClose;
        private Action OnVideoInCutClose;

        #region Ctor

        public BaseCrossPromoShowController()
        {
            CrossPromo.OnInterstitialShow += InterstitialShown;
            CrossPromo.OnVideoInCutShow += VideoInCutShown;
            CrossPromo.OnInterstitialClose += InterstitialClose;
            CrossPromo.OnVideoInCutClose += VideoInCutClose;
        }

        #endregion

        #region ICrossPromoShowController

        /// <summary>
        /// Stored callbacks are cleared first so only this call's pair runs; a null argument leaves
        /// that slot empty, and the matching event then does nothing.
        /// </summary>
        public void ShowInterstitial(Action onShow, Action onClose)
        {
            OnInterstitialShown = null;
            OnInterstitialClose = null;

            OnInterstitialShown += onShow;
            OnInterstitialClose += onClose;
            CrossPromo.ShowInterstitial();
        }

        public void ShowVideoInCut(Action onShow, Action onClose)
        {
            OnVideoInCutShown = null;
            OnVideoInCutClose = null;

            OnVideoInCutShown += onShow;
            OnVideoInCutClose += onClose;
            CrossPromo.ShowVideoInCut();
        }

        /// <summary>
        /// Hiding here leads to the stored onClose only if CrossPromo then raises
        /// OnVideoInCutClose.
        /// </summary>
        public void CloseVideoInCut()
        {
            CrossPromo.HideVideoInCut();
        }

        public void CloseInterstitial()
        {
            CrossPromo.HideInterstitial();
        }
        #endregion

        #region InternalLogic

        private void InterstitialShown()
        {
            OnInterstitialShown?.Invoke();
        }

        private void VideoInCutShown()
        {
            OnVideoInCutShown?.Invoke();
        }

        private void InterstitialClose()
        {
            OnInterstitialClose?.Invoke();
        }

        private void VideoInCutClose()
        {
            OnVideoInCutClose?.Invoke();
        }

        #endregion
    }
}
