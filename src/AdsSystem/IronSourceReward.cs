/*
 * Rewarded slot for IronSource that never loads or shows. Show ignores its three callbacks, so
 * none of them fires. Request replaces the stored load callback and answers it with false
 * immediately, and Unsubscribe clears the stored callbacks.
 */
using System;
using UnityEngine;
using AdsSystem;

namespace AdsSystem
{
    /// <summary>
    /// Rewarded placeholder; IsLoaded is always false and Request always answers false.
    /// </summary>
    [Serializable]
    public class IronSourceReward : IAdReward
    {

        /// <summary>
        /// A controller may set this flag, but nothing here reads it, so it changes no result.
        /// </summary>
        public bool Disabled { get; set; }
        public bool InRequesting { get; private set; }
        public bool IsLoaded { get { return false; } }

        private Action<bool> OnLoaded;
        private Action OnShown;
        private Action OnClosed;
        private Action OnWatched;

        private bool IsShowing { get; set; }
        private string _id { get; set; }
        private bool _isWatched { get; set; }

        public IronSourceReward() { }

        public void Show(Action shownCallback = null, Action closedCallback = null, Action watchedCallback = null) {

        }

        /// <summary>
        /// The callback is called synchronously inside Request, before it returns.
        /// </summary>
        public void Request(string id, Action<bool> loadedCallback = null) {

            OnLoaded = null;
            OnLoaded += loadedCallback;

            if(OnLoaded != null) OnLoaded(false);
        }

        public void Unsubscribe() {
            OnLoaded = null;
            OnClosed = null;
            OnShown = null;
            OnWatched = null;
        }
    }
}
