using System;
using GoogleMobileAds.Api;
using UnityEngine;
using AdsSystem;

namespace AdsSystem
{
    /// <summary>
    /// AdMob interstitial. An InterstitialAd serves a single show, so every new load builds a new
    /// one and a close destroys it.
    /// </summary>
    [Serializable]
    public class AdMobInterstitial : IAdInterstitial
    {
        private bool _isShown;
        private string _id;

        private InterstitialAd interstitial;

        public bool Disabled { get; set; }
        public bool InRequesting { get; private set; }
        /// <summary>
        /// Read from the platform ad each time; it turns false once the ad is shown.
        /// </summary>
        public bool IsLoaded { get { return interstitial != null ? interstitial.IsLoaded() : false; } }

        private Action<bool> OnLoaded;
        private Action OnOpened;
        private Action OnClosed;

        public void Show(Action shownCalback = null, Action hidedCalback = null) {
            if(IsLoaded && !_isShown) {
                _isShown = true;

                // Only the latest caller hears shown and closed.
                OnOpened = null;
                OnClosed = null;

                OnOpened += shownCalback;
                OnClosed += hidedCalback;

                AdsLogger.LogEvent(AD_SOURCE.ADMOB, AD_TYPE.INTER, AD_EVENT.SHOW, _id);
                interstitial.Show();

                if(OnOpened != null) OnOpened();
            }
        }

        /// <summary>
        /// The loaded callback always replaces the previous one; while a load is in flight a
        /// repeated Request starts nothing new and its callback waits for that load.
        /// </summary>
        public void Request(string id, Action<bool> loadedCallback = null) {

            OnLoaded = null;
            OnLoaded += loadedCallback;

            if(Disabled) {
                AdsLogger.LogEvent(AD_SOURCE.ADMOB, AD_TYPE.INTER, AD_EVENT.DISABLE);
                if(OnLoaded != null) OnLoaded(false);
            } else {
                if(!IsLoaded && !InRequesting) {
                    InRequesting = true;
                    _isShown = false;
                    _id = id;
                    AdsLogger.LogEvent(AD_SOURCE.ADMOB, AD_TYPE.INTER, AD_EVENT.REQUEST, _id);

                    interstitial = new InterstitialAd(id);
                    interstitial.OnAdLoaded += HandleInterstitialLoaded;
                    interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
                    interstitial.OnAdOpening += HandleInterstitialOpened;
                    interstitial.OnAdClosed += HandleInterstitialClosed;

                    AdRequest newRequest = new AdRequest.Builder().Build();
                    interstitial.LoadAd(newRequest);
                } else {
                    if(IsLoaded && OnLoaded != null) {
                        OnLoaded(true);
                    }
                }
            }
        }

        public void Unsubscribe() {
            OnLoaded = null;
            OnClosed = null;
            OnOpened = null;
        }

        private void HandleInterstitialLoaded(object sender, EventArgs args) {
            InRequesting = false;
            AdsLogger.LogEvent(AD_SOURCE.ADMOB, AD_TYPE.INTER, AD_EVENT.LOADED, _id);
            if(OnLoaded != null) OnLoaded(true);
        }

        private void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args) {
            InRequesting = false;
            AdsLogger.LogEvent(AD_SOURCE.ADMOB, AD_TYPE.INTER, AD_EVENT.FAILED, args.Message, _id);
            if(OnLoaded != null) OnLoaded(false);
        }

        private void HandleInterstitialOpened(object sender, EventArgs args) {
            AdsLogger.LogEvent(AD_SOURCE.ADMOB, AD_TYPE.INTER, AD_EVENT.IMPRESSION, _id);
        }

        private void HandleInterstitialClosed(object sender, EventArgs args) {
            _isShown = false;
            interstitial.Destroy();
            AdsLogger.LogEvent(AD_SOURCE.ADMOB, AD_TYPE.INTER, AD_EVENT.CLOSED, _id);
            if(OnClosed != null) OnClosed();
        }
    }
}
