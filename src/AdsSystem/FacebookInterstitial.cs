/*
 * Audience Network interstitial, kept as a cross-scene singleton component. When nothing is loaded
 * or loading, Request disposes the old InterstitialAd, then creates and registers a new one. It
 * hooks load, fail, impression, click and close handlers and starts loading, and the load and fail
 * handlers answer the stored callback. Show opens a loaded ad and records the opened and closed
 * callbacks. The close handler disposes the ad, clears IsLoaded and IsShowing, and calls the
 * closed callback. A pause-state subscription made in Awake resets the flags and disposes the ad
 * if the game unpauses while an ad is still marked as showing.
 */
using UnityEngine;
using AudienceNetwork;
using System;
using SessionSystem;

namespace AdsSystem
{
    public class FacebookInterstitial : CrossSceneSingelton<FacebookInterstitial>, IAdInterstitial
    {
        private string _id;
        public bool Disabled { get; set; }

        public bool IsLoaded { get; private set; }
        public bool InRequesting { get; private set; }
        public bool IsShowing { get; private set; }

        private Action<bool> OnLoaded;
        private Action OnOpened;
        private Action OnClosed;
        private InterstitialAd interstitialAd;
        private bool didClose;

        /// <summary>
        /// The subscription is added once per component, and OnDestroy does not remove it.
        /// </summary>
        private void Awake() {
            ApplicationStates.Instance.OnGamePauseStateChanged += CheckAdDestroing;
        }

        public void Request(string id, Action<bool> loadedCallback = null) {

            OnLoaded = null;
            OnLoaded += loadedCallback;
            
            if(Disabled) {
                AdsLogger.LogEvent(AD_SOURCE.FB, AD_TYPE.INTER, AD_EVENT.DISABLE);
                if(OnLoaded != null) OnLoaded(false);
            } else {
                // A load already in flight only gets its callback replaced; an ad already loaded
                // answers true at once.
                if(!IsLoaded && !InRequesting) {
                    InRequesting = true;
                    IsShowing = false;
                    _id = id;

                    AdsLogger.LogEvent(AD_SOURCE.FB, AD_TYPE.INTER, AD_EVENT.REQUEST, _id);
                    // The previous ad is released before a new one replaces it.
                    if(interstitialAd != null) interstitialAd.Dispose();
                    interstitialAd = new InterstitialAd(id);
                    interstitialAd.Register(gameObject);

                    interstitialAd.InterstitialAdDidLoad = (() => {

                        IsLoaded = true;
                        didClose = false;
                        InRequesting = false;
                        AdsLogger.LogEvent(AD_SOURCE.FB, AD_TYPE.INTER, AD_EVENT.LOADED, _id);
                        if(OnLoaded != null) OnLoaded(true);
                    });

                    interstitialAd.InterstitialAdDidFailWithError = ((string error) => {
                        IsLoaded = false;
                        InRequesting = false;
                        // A failure reported while an ad is showing is logged as FAILEDONWATCH.
                        // Either way the last Request's callback receives false.
                        if(!IsShowing) {
                            AdsLogger.LogEvent(AD_SOURCE.FB, AD_TYPE.INTER, AD_EVENT.FAILED, error, _id);
                        } else {
                            AdsLogger.LogEvent(AD_SOURCE.FB, AD_TYPE.INTER, AD_EVENT.FAILEDONWATCH, error, _id);
                        }
                        if(OnLoaded != null) OnLoaded(false);
                    });


                    interstitialAd.InterstitialAdWillLogImpression = (() => {
                        AdsLogger.LogEvent(AD_SOURCE.FB, AD_TYPE.INTER, AD_EVENT.IMPRESSION, _id);
                    });

                    interstitialAd.InterstitialAdDidClick = (() => {
                        AdsLogger.LogEvent(AD_SOURCE.FB, AD_TYPE.INTER, AD_EVENT.CLICKED, _id);
                    });

                    // Disposes the ad but keeps the reference in the field; the next Request
                    // replaces it. Clearing IsLoaded here is what allows that next Request to load
                    // again.
                    interstitialAd.interstitialAdDidClose = (() => {

                        didClose = true;
                        if(interstitialAd != null) interstitialAd.Dispose();
                        IsShowing = false;
                        IsLoaded = false;
                        AdsLogger.LogEvent(AD_SOURCE.FB, AD_TYPE.INTER, AD_EVENT.CLOSED, _id);
                        if(OnClosed != null) OnClosed();
                    });

                    interstitialAd.interstitialAdActivityDestroyed = (() => {
                    });

                    interstitialAd.LoadAd();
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

        /// <summary>
        /// There is no IsShowing check, so calling Show twice while loaded shows the ad again and
        /// replaces the callbacks. The callbacks are stored after the SDK Show call, and OnOpened
        /// fires right after it.
        /// </summary>
        public void Show(Action shownCalback = null, Action hidedCalback = null) {

            if(IsLoaded) {
                AdsLogger.LogEvent(AD_SOURCE.FB, AD_TYPE.INTER, AD_EVENT.SHOW, _id);
                interstitialAd.Show();
                OnOpened = null;
                OnClosed = null;
                OnOpened += shownCalback;
                OnClosed += hidedCalback;
                IsShowing = true;
                if(OnOpened != null) OnOpened();
            }
        }

        private void OnDestroy() {
            if(interstitialAd != null) interstitialAd.Dispose();
        }

        /// <summary>
        /// Called when the game's pause state changes. If the game resumes while IsShowing is still
        /// true, the ad is treated as gone: the flags are cleared and it is disposed, but OnClosed
        /// is not called.
        /// </summary>
        private void CheckAdDestroing(bool pauseGame) {
            if(!pauseGame && IsShowing) {
                IsShowing = false;
                IsLoaded = false;
                InRequesting = false;
                if(interstitialAd != null) interstitialAd.Dispose();
            }
        }

        private void OnApplicationPause(bool pauseStatus) {

        }
    }
}
