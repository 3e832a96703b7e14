/*
 * Sets the interstitial provider contract: Request loads a unit id and reports success to its
 * callback, and Show takes separate shown and hidden callbacks.
 */
using System;
using GoogleMobileAds.Api;

namespace AdsSystem
{
    public interface IAdInterstitial
    {
        bool IsLoaded { get; }
        bool Disabled { get; set; }
        bool InRequesting { get; }
        void Show(Action shownCalback = null, Action hidedCalback = null);
        void Request(string id, Action<bool> loadedCallback = null);
        void Unsubscribe();
    }
}
