/*
 * Wraps the AdMob rewarded-video singleton behind IAdReward. The constructor attaches handlers to
 * the shared RewardBasedVideoAd instance. Request starts a load unless a video is loaded or a load
 * is in flight, and the load and fail handlers clear InRequesting and answer the stored callback.
 * Show records the shown, closed and watched callbacks and opens the video. The reward event sets
 * _whatched, and the close handler reads that flag to pick the watched or the closed callback,
 * then resets it. Each Request or Show replaces the earlier callbacks instead of adding to them.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;
using AdsSystem;

namespace AdsSystem
{
    [Serializable]
    public class AdMobReward : IAdReward
    {
        private bool _isShown;
        /// <summary>
        /// Set only by the reward event; read and cleared on close to choose between OnWatched and
        /// OnClosed.
        /// </summary>
        private bool _whatched;
        private string _id;

        /// <summary>
        /// Shared SDK instance, not owned here. Each AdMobReward that is constructed adds its own
        /// handlers to the same object.
        /// </summary>
        private RewardBasedVideoAd rewardVideo;

        public bool Disabled { get; set; }
        public bool InRequesting { get; private set; }
        /// <summary>
        /// Asks the SDK each time rather than keeping a local flag.
        /// </summary>
        public bool IsLoaded { get { return rewardVideo != null ? rewardVideo.IsLoaded() : false; } }

        private Action<bool> OnLoaded;
        private Action OnShown;
        private Action OnClosed;
        private Action OnWatched;

        public void Show(Action shownCallback = null, Action closedCallback = null, Action watchedCallback = null) {
            // _isShown blocks a second Show until the close handler clears it; a Request that
            // starts a new load also resets it.
            if(IsLoaded && !_isShown) {
                _isShown = true;

                // Clearing before += makes each Show replace the previous callbacks. Adding a null
                // argument leaves the delegate null, which the null checks below rely on.
                OnClosed = null;
                OnShown = null;
                OnWatched = null;

                OnClosed += closedCallback;
                OnShown += shownCallback;
                OnWatched += watchedCallback;

                AdsLogger.LogEvent(AD_SOURCE.ADMOB, AD_TYPE.REWARDED, AD_EVENT.SHOW, _id);
                rewardVideo.Show();

                // OnShown fires right after the SDK Show call, not on the opening event.
                if(OnShown != null) OnShown();
            }
        }

        public void Request(string id, Action<bool> loadedCallback = null) {

            // The callback is replaced before the Disabled check, so even the disabled reply goes
            // to this caller.
            OnLoaded = null;
            OnLoaded += loadedCallback;

            if(Disabled) {
                AdsLogger.LogEvent(AD_SOURCE.ADMOB, AD_TYPE.REWARDED, AD_EVENT.DISABLE);
                if(OnLoaded != null) OnLoaded(false);
            } else {
                // If a load is already in flight, only the callback is swapped and the pending
                // result goes to the newest one. If a video is already loaded, the caller gets
                // true now.
                if(!IsLoaded && !InRequesting) {
                    InRequesting = true;
                    _isShown = false;
                    _id = id;
                    AdsLogger.LogEvent(AD_SOURCE.ADMOB, AD_TYPE.REWARDED, AD_EVENT.REQUEST, _id);
                    AdRequest newRequest = new AdRequest.Builder().Build();
                    // The request is built with no extra targeting, and the id argument names the
                    // ad unit.
                    rewardVideo.LoadAd(newRequest, id);
                } else {
                    if(IsLoaded && OnLoaded != null) {
                        OnLoaded(true);
                    }
                }
            }
        }

        /// <summary>
        /// Only the callbacks are dropped. The SDK handlers stay attached, so InRequesting and
        /// logging still update.
        /// </summary>
        public void Unsubscribe() {
            OnLoaded = null;
            OnClosed = null;
            OnShown = null;
            OnWatched = null;
        }

        /// <summary>
        /// Handlers are added once per instance, and nothing here removes them.
        /// </summary>
        public AdMobReward() {
            rewardVideo = RewardBasedVideoAd.Instance;
            rewardVideo.OnAdLoaded += HandleRewardVideoLoaded;
            rewardVideo.OnAdFailedToLoad += HandleRewardVideoFailedToLoad;
            rewardVideo.OnAdOpening += HandleRewardVideoOpened;
            rewardVideo.OnAdStarted += HandleRewardVideoStarted;
            rewardVideo.OnAdRewarded += HandleRewardVideoRewarded;
            rewardVideo.OnAdClosed += HandleRewardVideoClosed;
            rewardVideo.OnAdLeavingApplication += OnLeaveApplication;
        }

        private void HandleRewardVideoLoaded(object sender, EventArgs args) {
            InRequesting = false;
            AdsLogger.LogEvent(AD_SOURCE.ADMOB, AD_TYPE.REWARDED, AD_EVENT.LOADED, _id);
            if(OnLoaded != null) OnLoaded(true);
        }

        private void HandleRewardVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args) {
            InRequesting = false;
            AdsLogger.LogEvent(AD_SOURCE.ADMOB, AD_TYPE.REWARDED, AD_EVENT.FAILED, args.Message, _id);
            if(OnLoaded != null) OnLoaded(false);
        }

        private void HandleRewardVideoOpened(object sender, EventArgs args) {
            AdsLogger.LogEvent(AD_SOURCE.ADMOB, AD_TYPE.REWARDED, AD_EVENT.IMPRESSION, _id);
        }

        private void HandleRewardVideoStarted(object sender, EventArgs args) {
        }

        /// <summary>
        /// Exactly one of the two callbacks fires per close. If the reward event came first,
        /// COMPLETED is logged and OnWatched runs; otherwise CLOSED is logged and OnClosed runs.
        /// </summary>
        private void HandleRewardVideoClosed(object sender, EventArgs args) {
            if(!_whatched) {
                _isShown = false;
                AdsLogger.LogEvent(AD_SOURCE.ADMOB, AD_TYPE.REWARDED, AD_EVENT.CLOSED, _id);
                if(OnClosed != null) OnClosed();
            } else {
                _isShown = false;
                AdsLogger.LogEvent(AD_SOURCE.ADMOB, AD_TYPE.REWARDED, AD_EVENT.COMPLETED, _id);
                if(OnWatched != null) OnWatched();
            }
            // Resetting the flag makes the next show start as unwatched.
            _whatched = false;
        }

        private void HandleRewardVideoRewarded(object sender, Reward args) {
            _whatched = true;
        }

        /// <summary>
        /// Leaving the application is logged as a click.
        /// </summary>
        private void OnLeaveApplication(object sender, System.EventArgs args) {
            AdsLogger.LogEvent(AD_SOURCE.ADMOB, AD_TYPE.REWARDED, AD_EVENT.CLICKED, _id);
        }
    }
}
