/*
 * Interstitial for IronSource that never loads. IsLoaded is fixed false and Show does nothing.
 * Request replaces the stored callback and calls it with false at once, whether or not Disabled is
 * set. InRequesting is never set, so it stays false.
 */
using System;
using UnityEngine;
using AdsSystem;

namespace AdsSystem
{
    [Serializable]
    public class IronSourceInterstitial : IAdInterstitial
    {

        public bool IsLoaded { get { return false; } }
        public bool Disabled { get; set; }

        private Action<bool> OnLoaded;
        private Action OnOpened;
        private Action OnClosed;

        public void Show(Action shownCalback = null, Action hidedCalback = null) { }

        public bool InRequesting { get; private set; }

        private string _id;

        public IronSourceInterstitial() {
        }

        public void Request(string id, Action<bool> loadedCallback = null) {

            OnLoaded = null;
            OnLoaded += loadedCallback;

            if(OnLoaded != null) OnLoaded(false);
        }

        public void Unsubscribe() {
            OnLoaded = null;
            OnClosed = null;
            OnOpened = null;
        }
    }
}
