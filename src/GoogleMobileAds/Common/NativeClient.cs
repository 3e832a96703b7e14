/*
 * Defines platform-facing clients for custom native template ads. ICustomNativeTemplateClient
 * reads a loaded ad's template id, asset names, text and image bytes, and forwards clicks and
 * impressions. IAdLoaderClient loads from an AdRequest and raises either a failure event or a
 * custom native loaded event.
 */
namespace GoogleMobileAds.Common
{
    using System;
    using System.Collections.Generic;

    using GoogleMobileAds.Api;

    /// <summary>
    /// Represents a custom native template ad client.
    /// </summary>
    public interface ICustomNativeTemplateClient
    {
        /// <summary>
        /// Gets the template Id.
        /// </summary>
        string GetTemplateId();

        /// <summary>
        /// Gets the named asset as a byte array. Returns null if the asset isn't found.
        /// </summary>
        byte[] GetImageByteArray(string key);

        /// <summary>
        /// Gets the list of available asset names.
        /// </summary>
        List<string> GetAvailableAssetNames();

        /// <summary>
        /// Gets the text for a given asset name.
        /// </summary>
        string GetText(string key);

        /// <summary>
        /// Performs the click for an image or text asset on the native UI.
        /// </summary>
        void PerformClick(string assetName);

        /// <summary>
        /// Records an impression for the ad.
        /// </summary>
        void RecordImpression();
    }

    /// <summary>
    /// Represents a AdLoader client.
    /// </summary>
    public interface IAdLoaderClient
    {
        /// <summary>
        /// LoadAd returns void, so its outcome arrives only through these two events.
        /// </summary>
        event EventHandler<Api.AdFailedToLoadEventArgs> OnAdFailedToLoad;

        event EventHandler<Api.CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        /// <summary>
        /// Load an Ad.
        /// </summary>
        void LoadAd(AdRequest request);
    }
}
