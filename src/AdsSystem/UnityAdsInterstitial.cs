/*
 * Interstitial counterpart of the Unity banner: each Request keeps only the newest callback and
 * calls it with false immediately, IsLoaded is always false, and Show does nothing. InRequesting
 * and InShowing are never set in this class, so they stay false.
 */
using System;

namespace AdsSystem
{
    public class UnityAdsInterstitial : CrossSceneSingelton<UnityAdsInterstitial>, IAdInterstitial
    {

        private System.Action<bool> OnLoaded;
        private System.Action OnOpened;
        private System.Action OnClosed;
        private string _id;

        public bool Disabled { get; set; }
        public bool InRequesting { get; private set; }
        public bool InShowing { get; private set; }

        public void Request(string id, System.Action<bool> loadedCallback = null) 
        {
            OnLoaded = null;
            OnLoaded += loadedCallback;
            OnLoaded?.Invoke(false);
        }
        public bool IsLoaded { get { return false; } }
        public void Show(System.Action shownCalback = null, System.Action hidedCalback = null)
        {
          
        }

        /// <summary>
        /// Drops the stored callbacks so that none of them can run later.
        /// </summary>
        public void Unsubscribe()
        {
            OnLoaded = null;
            OnClosed = null;
            OnOpened = null;
        }
    }
}
