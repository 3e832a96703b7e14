/*
 * Supplies one shared AdIds set per ad network, and every set is built with all slots enabled and
 * test mode off. Controllers receive these sets in Init; IronSourceAds.Init, for one, passes
 * AdsConfig.IronSource. The fields are static and not readonly, so changing a flag or swapping a
 * set affects every later Init that reads it.
 */
using CrossPromoSystem;

namespace AdsSystem
{
    public static class AdsConfig
    {
        /// <summary>
        /// Flags are passed by name, so the order of the boolean arguments here does not need to
        /// follow the constructor's parameter order.
        /// </summary>
        public static AdIds Facebook = new AdIds(appPlatformIdId: new Id("", "YOUR_FACEBOOK_APP_ID"),
                                                  rewardPlatformId: new Id("", "YOUR_FACEBOOK_REWARD_PLACEMENT_ID"),
                                                  bannerPlatformId: new Id("", "YOUR_FACEBOOK_BANNER_PLACEMENT_ID"),
                                                  interstitialPlatformId: new Id("", "YOUR_FACEBOOK_INTERSTITIAL_PLACEMENT_ID"),
                                                  rewardDisabled: false, bannerDisabled: false, interstitialDisabled: false, testMode: false);

        public static AdIds AdMob = new AdIds(appPlatformIdId: new Id("", "YOUR_ADMOB_APP_ID"),
                                               rewardPlatformId: new Id("", "YOUR_ADMOB_REWARD_UNIT_ID"),
                                               bannerPlatformId: new Id("", "YOUR_ADMOB_BANNER_UNIT_ID"),
                                               interstitialPlatformId: new Id("", "YOUR_ADMOB_INTERSTITIAL_UNIT_ID"),
                                               rewardDisabled: false, bannerDisabled: false, interstitialDisabled: false, testMode: false);

        /// <summary>
        /// Unlike the other sets, the three ad slots here use the one-argument Id constructor,
        /// while the app Id keeps the two-argument form.
        /// </summary>
        public static AdIds Unity = new AdIds(appPlatformIdId: new Id("", ""),
                                               rewardPlatformId: new Id("rewardedVideo"),
                                               bannerPlatformId: new Id("banner"),
                                               interstitialPlatformId: new Id("video"),
                                               rewardDisabled: false, bannerDisabled: false, interstitialDisabled: false, testMode: false);


        /// <summary>
        /// Read by IronSourceAds.Init when it creates its controller.
        /// </summary>
        public static AdIds IronSource = new AdIds(appPlatformIdId: new Id("", ""),
                                              rewardPlatformId: new Id("", ""),
                                              bannerPlatformId: new Id("", ""),
                                              interstitialPlatformId: new Id("", ""),
                                              rewardDisabled: false, bannerDisabled: false, interstitialDisabled: false, testMode: false);
    }
}
