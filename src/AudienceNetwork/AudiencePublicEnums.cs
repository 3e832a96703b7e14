/*
 * Fixes the Audience Network banner placement and size codes with explicit numeric values, so each
 * member keeps its number even if members are reordered.
 */
namespace AudienceNetwork
{
    public enum AdPosition
    {
        /// <summary>
        ///  Position the ad where you'd like.
        /// </summary>
        CUSTOM = 0x0000,
        /// <summary>
        ///  Affix the ad to the top of the screen.
        /// </summary>
        TOP = 0x0001,
        /// <summary>
        ///  Affix the ad to the bottom of the screen.
        /// </summary>
        BOTTOM = 0x0002
    }

    public enum AdSize
    {
        /// <summary>
        ///  Standard height banner ad.
        /// </summary>
        BANNER_HEIGHT_50 = 0,

        /// <summary>
        ///  Tall height banner ad.
        /// </summary>
        BANNER_HEIGHT_90 = 1,

        /// <summary>
        ///  Rectangle height banner ad.
        /// </summary>
        RECTANGLE_HEIGHT_250 = 2
    }

    /// <summary>
    /// Separates full native ads from native banner ads, with explicit values 0 and 1 keeping that
    /// mapping fixed.
    /// </summary>
    internal enum NativeAdType
    {
        NativeAd = 0,
        NativeBannerAd = 1
    }
}
