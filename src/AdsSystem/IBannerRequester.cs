/*
 * Sets the banner requester contract: SetSequences gives the networks to try in order, Request
 * loads from them with fallback, Show and Hide act on the chosen banner, and UpdateBanner is told
 * which network is about to show a full-screen ad.
 */
namespace AdsSystem
{
    public interface IBannerRequester
    {
        void SetSequences(IAdController[] adControllers);
        void Request(BannerSize size = BannerSize.SMART_BANNER, BannerPosition position = BannerPosition.BOTTOM, System.Action<bool> loadedCallback = null);
        void Show(System.Action shownCalback = null, System.Action hidedCalback = null);
        void Hide();
        void UpdateBanner(AD_SOURCE provider);
    }
}
