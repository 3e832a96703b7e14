/*
 * Describes one network's ad controller, which reports its AD_SOURCE and exposes banner,
 * interstitial and rewarded providers alongside the ids passed to Init.
 */
using UnityEngine;
namespace AdsSystem
{
    public interface IAdController
    {
        AD_SOURCE Source { get; }
        IAdBunner Banner { get; }
        IAdInterstitial Interstitial { get; }
        IAdReward Reward {  get; }
        AdIds Ids { get; set; }
        bool Disabled {  get; set; }
        void Init(AdIds ids);
        void OnAdsDisabled();
        void OnAdsEnabled();
    }
}
