/*
 * Collects fixed lowercase string labels naming an ad network and format, one const per pairing.
 * As consts, the values are copied into calling code at compile time, so a changed value only
 * reaches callers once they are rebuilt.
 */
namespace SydaRo
{
    public static class AdverstingType
    {
        /// <summary>
        /// Values follow a network_format pattern, for example admob_rewarded for AdMob rewarded
        /// ads.
        /// </summary>
        public const string ADMOB_INTERSTITIAL = "admob_inter";
        /// <summary>
        /// The _for_fb and _for_admob suffixes give two labels built on admob_inter, one per second
        /// network name.
        /// </summary>
        public const string ADMOB_INTERSTITIAL_FOR_FB = "admob_inter_for_fb";
        public const string ADMOB_INTERSTITIAL_FOR_ADMOB = "admob_inter_for_admob";
        public const string ADMOB_REWARDED = "admob_rewarded";
        public const string ADMOB_NATIVE = "admob_native";
        public const string ADMOB_BANNER = "admob_banner";
        public const string CHARTBOOST_INTERSTITIAL = "chartboost_inter";
        public const string FACEBOOK_NATIVE = "facebook_native";
        public const string FACEBOOK_NATIVE_FOR_FB = "facebook_native_for_fb";
        public const string FACEBOOK_NATIVE_FOR_ADMOB = "facebook_native_for_admob";
        public const string FACEBOOK_BANNER = "facebook_banner";
        public const string FACEBOOK_INTERSTITIAL = "facebook_inter";
        public const string FACEBOOK_REWARDED = "facebook_rewarded";
        public const string APPLOVIN_INTERSTITIAL = "applovin_inter";
        public const string APPLOVIN_BANNER = "applovin_banner";
        public const string STARTAPP_INTERSTITIAL = "startapp_native";
        public const string STARTAPP_BANNER = "startapp_banner";
        public const string APPNEXT_INTERSTITIAL = "appnext_inter";
        public const string APPNEXT_BANNER = "appnext_banner";
        public const string IRONSOURCE_BANNER = "ironsource_banner";
        public const string IRONSOURCE_INTERSTITIAL = "ironsource_inter";
        public const string IRONSOURCE_REWARDED = "ironsource_rewarded";
        public const string LEADBOLT_DIRECT = "leadbolt_direct";
        public const string LEADBOT_INAPP = "leadbolt_inapp";
        public const string OFFER_LINK = "offerlinks_other";
        public const string OFFER = "offers";
        public const string UNDEFINED = "";
        /// <summary>
        /// The splash interstitial has its own label, admob_inter_splash, kept distinct from the
        /// plain admob_inter.
        /// </summary>
        public const string ADMOB_SPLASH_INTERSTITIAL = "admob_inter_splash";

    }
}
