/*
 * Unity banner that reports every request as failed at once: Request replaces the stored callback
 * and immediately calls it with false, IsLoaded is always false, and Show and Dispose do nothing.
 * A controller holding this banner first in a requester's list therefore hands over to the second
 * controller straight away.
 */
using System;

namespace AdsSystem
{
    public class UnityAdsBanner : CrossSceneSingelton<UnityAdsBanner>, IAdBunner
    {
        private System.Action<bool> OnLoaded;
        private System.Action OnShown;
        private System.Action OnHided;
        private string _id;

        private BannerPosition _bannerPosition;

        public bool Disabled { get; set; }
        public bool InRequesting { get; private set; }
        public bool InShowing { get; private set; }

        public void Request(string id, BannerSize size = BannerSize.SMART_BANNER, BannerPosition position = BannerPosition.BOTTOM, System.Action<bool> loadedCallback = null)
        {
            // Clearing before adding keeps only the newest callback, so earlier callers are not
            // notified again.
            OnLoaded = null;
            OnLoaded += loadedCallback;
            OnLoaded?.Invoke(false);
        }
        public bool IsLoaded { get { return false; } }
        public void Show(System.Action shownCalback = null, System.Action hidedCalback = null)
        {
           
        }
        public void Dispose()
        {
        }
        /// <summary>
        /// Clears the stored callbacks. InRequesting and InShowing are never set true in this
        /// class, so requesters never treat this banner as active.
        /// </summary>
        public void Unsubscribe()
        {
            OnLoaded = null;
            OnHided = null;
            OnShown = null;
        }
    }
}
