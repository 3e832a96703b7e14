/*
 * Defines banner size and placement choices and the banner provider contract: Request loads a unit
 * id at a size and position, defaulting to SMART_BANNER at BOTTOM, and reports success to its
 * callback, while Show, Unsubscribe and Dispose act on that banner.
 */
using System;
using GoogleMobileAds.Api;
using AudienceNetwork;

namespace AdsSystem
{
    public enum BannerSize
    {
        SMART_BANNER,
        BANNER_728X90,
        BANNER_300X250,
        FULLWIDTH,
        BANNER_320X50
    }

    public enum BannerPosition
    {
        TOP,
        BOTTOM,
        TOP_LEFT,
        TOP_RIGHT,
        BOTTOM_LEFT,
        BOTTOM_RIGHT,
        BOTTOM_SMART
    }

    public interface IAdBunner
    {
        bool IsLoaded { get; }
        bool InRequesting { get; }
        bool Disabled { get; set; }
        void Show(Action shownCalback = null, Action hidedCalback = null);
        void Request(string id, BannerSize size = BannerSize.SMART_BANNER, BannerPosition position = BannerPosition.BOTTOM, Action<bool> loadedCallback = null);
        void Unsubscribe();
        void Dispose();
    }

}
