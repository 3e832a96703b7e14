/*
 * No-op banner for when ads are off. It never loads or shows and reports every state flag as
 * false. Request still answers any callback it is given with false, so code waiting on a load
 * result always gets a reply.
 */
using System;

namespace AdsSystem
{
    public class AdDisableBanner : IAdBunner
    {
        public bool IsLoaded { get { return false; } }
        public bool Disabled { get; set; }
        public bool InRequesting { get { return false; } }
        public bool IsShown { get { return false; } }

        public void Request(string id = "", BannerSize size = BannerSize.SMART_BANNER, BannerPosition position = BannerPosition.BOTTOM, Action<bool> loadedCallback = null) {
            if(loadedCallback != null)
                loadedCallback(false);
        }

        public void Show(Action shownCalback = null, Action hidedCalback = null) {
        }

        public void Dispose() { }

        public void Unsubscribe() { }
    }
}
