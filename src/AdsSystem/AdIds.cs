/*
 * Holds one ad network's settings: an Id per slot (app, rewarded, banner, interstitial), a
 * disabled flag per ad slot and a test-mode flag. It also resolves each Id to the string that the
 * ad code requests with.
 */
using CrossPromoSystem;

namespace AdsSystem
{
    public class AdIds
    {
        public bool RewardDisabled, BannerDisabled, InterstitialDisabled, TestMode;
        public Id AppPlatformID, RewardPlatformID, BannerPlatformID, InterstitialPlatformID;

        /// <summary>
        /// Leaves all four Id fields null, so assign them before reading any Current property,
        /// because each of those properties dereferences its Id.
        /// </summary>
        public AdIds() { }


        public AdIds(Id appPlatformIdId, Id rewardPlatformId, Id bannerPlatformId, Id interstitialPlatformId, bool rewardDisabled, bool bannerDisabled, bool interstitialDisabled, bool testMode)
        {
            TestMode = testMode;
            AppPlatformID = appPlatformIdId;
            RewardPlatformID = rewardPlatformId;
            BannerPlatformID = bannerPlatformId;
            InterstitialPlatformID = interstitialPlatformId;
            RewardDisabled = rewardDisabled;
            BannerDisabled = bannerDisabled;
            InterstitialDisabled = interstitialDisabled;
        }

        /// <summary>
        /// Each Current property returns the matching Id's CurrentPlatformId, so which string is
        /// used is decided inside Id, not here.
        /// </summary>
        public string CurrentAppID { get { return AppPlatformID.CurrentPlatformId; } }
        public string CurrentRewardID { get { return RewardPlatformID.CurrentPlatformId; } }
        public string CurrentBannerID { get { return BannerPlatformID.CurrentPlatformId; } }
        public string CurrentInterstitialID { get { return InterstitialPlatformID.CurrentPlatformId; } }
    }
}
