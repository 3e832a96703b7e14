/*
 * Audience Network rewarded video, kept as a cross-scene singleton component. When nothing is
 * loaded or loading, Request disposes the old RewardedVideoAd and creates a new one with fixed
 * reward data. It hooks the load, fail, impression, click, succeed, fail-reward and close
 * handlers, then loads. Show, guarded by IsShowing, records the shown, closed and watched
 * callbacks and opens the video. The succeed event sets _isWhatched, and the close handler uses it
 * to pick the watched or closed callback, then clears it. As with the interstitial, the
 * pause-state handler hooked in Awake resets the flags and disposes the ad if the game resumes
 * while an ad is still marked as showing.
 */
using UnityEngine;
using AudienceNetwork;
using System;
using SessionSystem;

namespace AdsSystem
{
    public class FacebookRewarded : CrossSceneSingelton<FacebookRewarded>, IAdReward
    {
        private bool didClose;
        private Action<bool> OnLoaded;
        private Action OnShown;
        private Action OnClosed;
        private Action OnWatched;
        private RewardedVideoAd rewardedVideoAd;
        private string _id;
        /// <summary>
        /// Set by the succeed event, cleared by the reward-fail event and after every close; it
        /// decides which close callback runs.
        /// </summary>
        private bool _isWhatched;

        public bool Disabled { get; set; }
        public bool IsLoaded { get; private set; }
        public bool InRequesting { get; private set; }
        public bool IsShowing { get; private set; }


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
                AdsLogger.LogEvent(AD_SOURCE.FB, AD_TYPE.REWARDED, AD_EVENT.DISABLE);
                if(OnLoaded != null) OnLoaded(false);
            } else {
                // A load in flight only gets its callback replaced; an ad already loaded answers
                // true at once.
                if(!IsLoaded && !InRequesting) {
                    InRequesting = true;
                    IsShowing = false;
                    _id = id;

                    AdsLogger.LogEvent(AD_SOURCE.FB, AD_TYPE.REWARDED, AD_EVENT.REQUEST, _id);
                    if(rewardedVideoAd != null) rewardedVideoAd.Dispose();
                    // The reward data carries fixed user and currency strings; they do not come
                    // from the id or from the caller.
                    RewardData data = new RewardData();
                    data.UserId = "USER_ID";
                    data.Currency = "REWARD_ID";
                    rewardedVideoAd = new RewardedVideoAd(id, data);

                    rewardedVideoAd.Register(gameObject);

                    rewardedVideoAd.RewardedVideoAdDidLoad = (() => {
                        IsLoaded = true;
                        didClose = false;
                        InRequesting = false;
                        AdsLogger.LogEvent(AD_SOURCE.FB, AD_TYPE.REWARDED, AD_EVENT.LOADED, _id);
                        if(OnLoaded != null) OnLoaded(true);
                    });

                    // Unlike the interstitial, a failure here clears only InRequesting and leaves
                    // IsLoaded as it was. During a show it is logged as FAILEDONWATCH.
                    rewardedVideoAd.RewardedVideoAdDidFailWithError = ((string error) => {
                        InRequesting = false;
                        if(!IsShowing) {
                            AdsLogger.LogEvent(AD_SOURCE.FB, AD_TYPE.REWARDED, AD_EVENT.FAILED, error, _id);
                        } else {
                            AdsLogger.LogEvent(AD_SOURCE.FB, AD_TYPE.REWARDED, AD_EVENT.FAILEDONWATCH, error, _id);
                        }
                        if(OnLoaded != null) OnLoaded(false);
                    });

                    rewardedVideoAd.RewardedVideoAdWillLogImpression = (() => {
                        AdsLogger.LogEvent(AD_SOURCE.FB, AD_TYPE.REWARDED, AD_EVENT.IMPRESSION, _id);
                    });

                    rewardedVideoAd.RewardedVideoAdDidClick = (() => {
                        AdsLogger.LogEvent(AD_SOURCE.FB, AD_TYPE.REWARDED, AD_EVENT.CLICKED, _id);
                    });

                    rewardedVideoAd.RewardedVideoAdDidSucceed = (() =>  {
                        _isWhatched = true;
                    });

                    rewardedVideoAd.RewardedVideoAdDidFail = (() => {
                        _isWhatched = false;
                    });

                    // IsLoaded is cleared and the ad disposed before any callback runs, so a
                    // callback may call Request straight away. For example, a succeed event
                    // followed by close logs COMPLETED and runs only OnWatched; a close with no
                    // succeed logs CLOSED and runs only OnClosed.
                    rewardedVideoAd.RewardedVideoAdDidClose = (() => {

                        didClose = true;
                        IsLoaded = false;
                        if(rewardedVideoAd != null) rewardedVideoAd.Dispose();
                        if(!_isWhatched) {
                            IsShowing = false;
                            AdsLogger.LogEvent(AD_SOURCE.FB, AD_TYPE.REWARDED, AD_EVENT.CLOSED, _id);
                            if(OnClosed != null) OnClosed();
                        } else {
                            IsShowing = false;
                            AdsLogger.LogEvent(AD_SOURCE.FB, AD_TYPE.REWARDED, AD_EVENT.COMPLETED, _id);
                            if(OnWatched != null) OnWatched();
                        }
                        _isWhatched = false;
                    });

                    rewardedVideoAd.rewardedVideoAdActivityDestroyed = (() => {
                    });

                    rewardedVideoAd.LoadAd();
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
            OnShown = null;
            OnWatched = null;
        }

        /// <summary>
        /// The IsShowing check blocks a second Show until the close handler or CheckAdDestroing
        /// clears it.
        /// </summary>
        public void Show(Action shownCallback = null, Action closedCallback = null, Action watchedCallback = null) {
            if(IsLoaded && !IsShowing) {
                AdsLogger.LogEvent(AD_SOURCE.FB, AD_TYPE.REWARDED, AD_EVENT.SHOW, _id);
                IsShowing = true;
                OnClosed = null;
                OnShown = null;
                OnWatched = null;
                OnClosed += closedCallback;
                OnShown += shownCallback;
                OnWatched += watchedCallback;
                rewardedVideoAd.Show();
                // OnShown fires right after the SDK Show call.
                if(OnShown != null) OnShown();
            }
        }

        private void OnDestroy() {
            if(rewardedVideoAd != null) rewardedVideoAd.Dispose();
        }

        /// <summary>
        /// When the game resumes while IsShowing is still true, the flags are reset and the ad is
        /// disposed, and no close, watched or shown callback is called.
        /// </summary>
        private void CheckAdDestroing(bool pauseGame) {
            if(!pauseGame && IsShowing) {
                IsShowing = false;
                IsLoaded = false;
                InRequesting = false;
                if(rewardedVideoAd != null) rewardedVideoAd.Dispose();
            }
        }

        private void OnApplicationPause(bool pauseStatus) {

        }
    }
}
