/*
 * Rewarded counterpart with the same behaviour: a request fails at once through its callback,
 * IsLoaded is false and Show does nothing. As a result, no shown, closed or watched callback is
 * ever called through this class.
 */
using System;

namespace AdsSystem
{
    public class UnityAdsRewarded : CrossSceneSingelton<UnityAdsRewarded>, IAdReward
    {
        private System.Action<bool> OnLoaded;
        private System.Action OnShown;
        private System.Action OnClosed;
        private System.Action OnWatched;

        private string _id;

        public bool Disabled { get; set; }
        public bool InRequesting { get; private set; }
        public bool InShowing { get; private set; }

        public void Request(string id, System.Action<bool> loadedCallback = null) 
        {
            // The callback is invoked synchronously before Request returns, so each caller hears
            // false exactly once.
            OnLoaded = null;
            OnLoaded += loadedCallback;
            OnLoaded?.Invoke(false);
        }
        public bool IsLoaded { get { return false; } }
        public void Show(System.Action shownCallback = null, System.Action closedCallback = null, System.Action watchedCallback = null)
        {
           
        }
        public void Unsubscribe()
        {
            OnLoaded = null;
            OnClosed = null;
            OnShown = null;
            OnWatched = null;
        }
    }
}
