/*
 * Sets the rewarded provider contract, where Show takes a watched callback apart from shown and
 * closed, so callers can tell watching from closing.
 */
using System;
using GoogleMobileAds.Api;

namespace AdsSystem
{
    public interface IAdReward
    {
        bool Disabled { get; set; }
        bool InRequesting { get; }
        bool IsLoaded { get; }
        void Show(Action shownCallback = null, Action closedCallback = null, Action watchedCallback = null);
        void Request(string id, Action<bool> loadedCallback = null);
        void Unsubscribe();
    }
}
