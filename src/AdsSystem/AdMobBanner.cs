using System;
using GoogleMobileAds.Api;
using UnityEngine;
using AdsSystem;

namespace AdsSystem
{
    /// <summary>
    /// AdMob banner over a BannerView, which takes its size and position when it is built, so
    /// those of the request that starts a load are kept.
    /// </summary>
    [Serializable]
    public class AdMobBanner : IAdBunner
    {
        private Action<bool> OnLoaded;
        private Action OnShown;
        private Action OnHided;

        private BannerView bannerView;
        private string _id;

        public bool Disabled { get; set; }
        public bool IsLoaded { get; private set; }
        public bool IsShown { get; private set; }
        public bool InRequesting { get; private set; }

        /// <summary>
        /// IsLoaded stays true until Dispose, so once a banner has loaded, later Requests reuse it
        /// and only answer true.
        /// </summary>
        public void Request(string id, BannerSize size = BannerSize.SMART_BANNER, BannerPosition position = BannerPosition.BOTTOM, Action<bool> loadedCallback = null) {

            OnLoaded = null;
            OnLoaded += loadedCallback;

            if(Disabled) {
                AdsLogger.LogEvent(AD_SOURCE.ADMOB, AD_TYPE.BANNER, AD_EVENT.DISABLE);
                if(OnLoaded != null) OnLoaded(false);
            } else {
                if(!IsLoaded && !InRequesting) {
                    InRequesting = true;
                    IsShown = false;
                    _id = id;

                    AdsLogger.LogEvent(AD_SOURCE.ADMOB, AD_TYPE.BANNER, AD_EVENT.REQUEST, _id);
                    bannerView = new BannerView(id, GetAdSize(size), GetAdPosition(position));
                    bannerView.OnAdLoaded += HandleBannerLoaded;
                    bannerView.OnAdFailedToLoad += HandleBannerFailedToLoad;

                    AdRequest newRequest = new AdRequest.Builder().Build();
                    bannerView.LoadAd(newRequest);
                } else {
                    if(IsLoaded && OnLoaded != null) {
                        OnLoaded(true);
                    }
                }
            }
        }

        public void Show(Action shownCalback = null, Action hidedCalback = null) {
            if(IsLoaded && !IsShown) {
                AdsLogger.LogEvent(AD_SOURCE.ADMOB, AD_TYPE.BANNER, AD_EVENT.SHOW, _id);
                IsShown = true;
                OnShown = null;
                OnHided = null;
                OnShown += shownCalback;
                OnHided += hidedCalback;
                bannerView.Show();
                if(OnShown != null) OnShown();
            }
        }

        /// <summary>
        /// Only a banner that is shown is torn down; a loaded but hidden banner is kept.
        /// </summary>
        public void Dispose() {
            if(bannerView != null && IsShown) {
                AdsLogger.LogEvent(AD_SOURCE.ADMOB, AD_TYPE.BANNER, AD_EVENT.CLOSED);
                IsShown = false;
                IsLoaded = false;

                bannerView.Destroy();
                bannerView = null;

                if(OnHided != null) OnHided();
            }
        }

        public void Unsubscribe() {
            OnLoaded = null;
            OnHided = null;
            OnShown = null;
        }

        private void HandleBannerLoaded(object sender, EventArgs args) {
            InRequesting = false;
            IsLoaded = true;
            AdsLogger.LogEvent(AD_SOURCE.ADMOB, AD_TYPE.BANNER, AD_EVENT.LOADED, _id);
            if(OnLoaded != null) OnLoaded(true);
        }

        private void HandleBannerFailedToLoad(object sender, AdFailedToLoadEventArgs args) {
            InRequesting = false;
            IsLoaded = false;
            AdsLogger.LogEvent(AD_SOURCE.ADMOB, AD_TYPE.BANNER, AD_EVENT.FAILED, args.Message, _id);
            if(OnLoaded != null) OnLoaded(false);
        }

        private AdSize GetAdSize(BannerSize size) {
            switch(size) {
                case BannerSize.BANNER_728X90: return AdSize.Leaderboard;
                case BannerSize.BANNER_300X250: return AdSize.MediumRectangle;
                case BannerSize.BANNER_320X50: return AdSize.Banner;
                default: return AdSize.SmartBanner;
            }
        }

        private AdPosition GetAdPosition(BannerPosition position) {
            switch(position) {
                case BannerPosition.TOP: return AdPosition.Top;
                case BannerPosition.TOP_LEFT: return AdPosition.TopLeft;
                case BannerPosition.TOP_RIGHT: return AdPosition.TopRight;
                case BannerPosition.BOTTOM_LEFT: return AdPosition.BottomLeft;
                case BannerPosition.BOTTOM_RIGHT: return AdPosition.BottomRight;
                default: return AdPosition.Bottom;
            }
        }
    }
}
