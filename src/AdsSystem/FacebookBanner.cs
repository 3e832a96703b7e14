/*
 * Audience Network banner, kept as a cross-scene singleton component that implements IAdBunner.
 * When nothing is loaded or loading, Request disposes any old AdView and creates a new one 50
 * units high, registered to this GameObject. It attaches load, fail, impression and click handlers
 * and starts loading; those handlers set IsLoaded and InRequesting and answer the stored callback.
 * Show then places the loaded view at the position mapped from the last request. Dispose removes
 * the view and clears both flags, so the next Request loads a fresh one. Each Request or Show
 * replaces the callbacks stored before it.
 */
using UnityEngine;
using AudienceNetwork;
using AudienceNetwork.Utility;
using System;


namespace AdsSystem
{
    public class FacebookBanner : CrossSceneSingelton<FacebookBanner>, IAdBunner
    {
        private Action<bool> OnLoaded;
        private Action OnShown;
        private Action OnHided;

        private BannerSize _bannerSize;
        /// <summary>
        /// Read only at Show time, so the position from the most recent Request wins.
        /// </summary>
        private BannerPosition _bannerPosition;

        private AdView adView;
        private string _id;

        public bool Disabled { get; set; }
        public bool IsLoaded { get; private set; }
        public bool IsShown { get; private set; }
        public bool InRequesting { get; private set; }

        public void Request(string id, BannerSize size = BannerSize.SMART_BANNER, BannerPosition position = BannerPosition.BOTTOM, Action<bool> loadedCallback = null) {

            OnLoaded = null;
            OnLoaded += loadedCallback;

            if(Disabled) {
                AdsLogger.LogEvent(AD_SOURCE.FB, AD_TYPE.BANNER, AD_EVENT.DISABLE);
                if(OnLoaded != null) OnLoaded(false);
            } else {
                // Size and position are stored even when a load is in flight or already done. A
                // later Request can therefore change where a loaded banner appears when it is
                // shown.
                _bannerPosition = position;
                _bannerSize = size;

                // If a banner is already loaded, the caller gets true at once. If a load is in
                // flight, only the callback is replaced.
                if(!IsLoaded && !InRequesting) {

                    InRequesting = true;
                    IsShown = false;
                    _id = id;

                    AdsLogger.LogEvent(AD_SOURCE.FB, AD_TYPE.BANNER, AD_EVENT.REQUEST, _id);
                    // The previous view is released before a new one takes the field.
                    if(adView != null) adView.Dispose();
                    // The height is fixed at 50, which matches the 50 subtracted for CUSTOM
                    // placement below.
                    adView = new AdView(id, AudienceNetwork.AdSize.BANNER_HEIGHT_50);
                    adView.Register(this.gameObject);
                    adView.AdViewDidLoad = (() => {
                        InRequesting = false;
                        IsLoaded = true;
                        AdsLogger.LogEvent(AD_SOURCE.FB, AD_TYPE.BANNER, AD_EVENT.LOADED, _id);
                        if(OnLoaded != null) OnLoaded(true);
                    });

                    adView.AdViewDidFailWithError = ((string error) => {
                        InRequesting = false;
                        IsLoaded = false;
                        AdsLogger.LogEvent(AD_SOURCE.FB, AD_TYPE.BANNER, AD_EVENT.FAILED, error, _id);
                        if(OnLoaded != null) OnLoaded(false);
                    });

                    adView.AdViewWillLogImpression = (() => {
                        AdsLogger.LogEvent(AD_SOURCE.FB, AD_TYPE.BANNER, AD_EVENT.IMPRESSION, _id);
                    });

                    adView.AdViewDidClick = (() => {
                        AdsLogger.LogEvent(AD_SOURCE.FB, AD_TYPE.BANNER, AD_EVENT.CLICKED, _id);
                    });

                    adView.LoadAd();
                } else {
                    if(IsLoaded && OnLoaded != null) {
                        OnLoaded(true);
                    }
                }
            }
        }

        /// <summary>
        /// Nothing happens unless the banner is loaded and not yet shown; a repeat call while shown
        /// neither re-shows it nor swaps the callbacks.
        /// </summary>
        public void Show(Action shownCalback = null, Action hidedCalback = null) {
            if(IsLoaded && !IsShown) {
                AdsLogger.LogEvent(AD_SOURCE.FB, AD_TYPE.BANNER, AD_EVENT.SHOW, _id);
                IsShown = true;
                OnShown = null;
                OnHided = null;
                OnShown += shownCalback;
                OnHided += hidedCalback;
                ShowBannerAtPosition(GetBannerPosition(_bannerPosition));
                // OnShown fires right after the placement call.
                if(OnShown != null) OnShown();
            }
        }

        /// <summary>
        /// Does nothing unless a view exists and is shown, so a loaded banner that was never shown
        /// is kept. Afterward IsLoaded is false, which lets the next Request build a new view.
        /// OnHided fires last.
        /// </summary>
        public void Dispose() {
            if(adView != null && IsShown) {
                AdsLogger.LogEvent(AD_SOURCE.FB, AD_TYPE.BANNER, AD_EVENT.CLOSED);
                IsShown = false;
                IsLoaded = false;

                adView.Dispose();
                adView = null;

                if(OnHided != null) OnHided();
            }
        }

        public void Unsubscribe() {
            OnLoaded = null;
            OnHided = null;
            OnShown = null;
        }

        /// <summary>
        /// TOP and BOTTOM use the SDK's docked positions. CUSTOM passes AdUtility.Height() minus
        /// the 50-unit banner height; for example, a height of 1920 gives 1870.
        /// </summary>
        private void ShowBannerAtPosition(AudienceNetwork.AdPosition adPosition) {
            switch(adPosition) {
                case AudienceNetwork.AdPosition.TOP: {
                    adView.Show(AudienceNetwork.AdPosition.TOP); break;
                }
                case AudienceNetwork.AdPosition.BOTTOM: {
                    adView.Show(AudienceNetwork.AdPosition.BOTTOM); break;
                }
                case AudienceNetwork.AdPosition.CUSTOM: {
                    adView.Show(AdUtility.Height() - 50); break;
                }
                default: break;
            }
        }

        /// <summary>
        /// Left and right variants collapse to TOP or BOTTOM. Any other BannerPosition value maps
        /// to CUSTOM.
        /// </summary>
        private AudienceNetwork.AdPosition GetBannerPosition(BannerPosition position) {
            switch(position) {
                case BannerPosition.TOP:
                case BannerPosition.TOP_LEFT:
                case BannerPosition.TOP_RIGHT: return AudienceNetwork.AdPosition.TOP;

                case BannerPosition.BOTTOM:
                case BannerPosition.BOTTOM_LEFT:
                case BannerPosition.BOTTOM_RIGHT: return AudienceNetwork.AdPosition.BOTTOM;

                default: return AudienceNetwork.AdPosition.CUSTOM;
            }
        }


        /// <summary>
        /// Releases the view without resetting the flags or calling OnHided.
        /// </summary>
        private void OnDestroy() {
            if(adView != null) {
                adView.Dispose();
            }
        }

        private void OnApplicationPause(bool pauseStatus) {

        }
    }
}
