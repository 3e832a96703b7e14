/*
 * Declares the Audience Network callback delegates for interstitial, banner view, native and
 * rewarded video ads in two layers: internal ones take an int unique id naming the ad instance,
 * and public ones take no id. Each kind has a plain callback and an error variant that carries the
 * error text, and IAdSettingsBridge gathers the ad settings calls.
 */
using UnityEngine.Scripting;

namespace AudienceNetwork
{
    /// <summary>
    /// Preserve stops Unity's managed code stripping from removing the type, even when no code in
    /// the build names it directly.
    /// </summary>
    [Preserve]
    internal delegate void FBInterstitialAdBridgeExternalCallback (int uniqueId);

    [Preserve]
    internal delegate void FBInterstitialAdBridgeErrorExternalCallback (int uniqueId, string error);

    [Preserve]
    internal delegate void FBAdViewBridgeExternalCallback (int uniqueId);

    [Preserve]
    internal delegate void FBAdViewBridgeErrorExternalCallback (int uniqueId, string error);

    [Preserve]
    internal delegate void FBNativeAdBridgeExternalCallback (int uniqueId);

    [Preserve]
    internal delegate void FBNativeAdBridgeErrorExternalCallback (int uniqueId, string error);
    
    [Preserve]
    internal delegate void FBRewardedVideoAdBridgeExternalCallback (int uniqueId);

    [Preserve]
    internal delegate void FBRewardedVideoAdBridgeErrorExternalCallback (int uniqueId, string error);

    /// <summary>
    /// Interstitial ad callback delegate. 
    /// </summary>
    public delegate void FBInterstitialAdBridgeCallback ();

    /// <summary>
    /// Interstitial ad errback delegate.
    /// </summary>
    public delegate void FBInterstitialAdBridgeErrorCallback (string error);

    /// <summary>
    /// Ad view callback delegate.
    /// </summary>
    public delegate void FBAdViewBridgeCallback ();

    /// <summary>
    /// Ad view errback delegate.
    /// </summary>
    public delegate void FBAdViewBridgeErrorCallback (string error);

    /// <summary>
    /// Native Ad callback delegate.
    /// </summary>
    public delegate void FBNativeAdBridgeCallback ();

    /// <summary>
    /// Native Ad errback delegate.
    /// </summary>
    public delegate void FBNativeAdBridgeErrorCallback (string error);
    
    /// <summary>
    /// Rewarded Video Ad callback delegate.
    /// </summary>
    public delegate void FBRewardedVideoAdBridgeCallback ();

    /// <summary>
    /// Rewarded Video Ad errback delegate.
    /// </summary>
    public delegate void FBRewardedVideoAdBridgeErrorCallback (string error);    
    
    /// <summary>
    /// Each setting call takes one value, while GetBidderToken is the only member that returns
    /// data, as a string.
    /// </summary>
    internal interface IAdSettingsBridge
    {
        void AddTestDevice ( string deviceID );
        void SetUrlPrefix ( string urlPrefix );
        void SetIsChildDirected ( bool childDirected );
        string GetBidderToken ();
    }
}
