/*
 * Debug screen for the global ad service. Awake installs the default ad controller and connects
 * six buttons that request and show rewarded, banner and interstitial ads. Update tints the
 * rewarded and interstitial show buttons grey while their ad reports loaded and white otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using AdsSystem;
using GlobalAdsService;



public class Test : MonoBehaviour
{
    public Button _loadReward;
    public Button _showReward;

    public Button _loadBanner;
    public Button _showBanner;

    public Button _loadInterstitial;
    public Button _showInterstitial;

    void Awake()
    {
        GlobalAds.Init(new DefauldGlobalAdController());

        // Listeners are added in Awake, so all six button fields must be assigned in the
        // Inspector.
        _loadReward.onClick.AddListener(LoadReward);
        _showReward.onClick.AddListener(ShowRewarded);

        _loadBanner.onClick.AddListener(LoadBanner);
        _showBanner.onClick.AddListener(ShowBanner);

        _loadInterstitial.onClick.AddListener(LoadInterstitial);
        _showInterstitial.onClick.AddListener(ShowInterstitial);
    }

    void Update()
    {
        // The tint is recalculated every frame from the load state, so it needs no load callbacks.
        // The banner show button is never tinted.
        if (GlobalAds.IsRewardAdLoaded)
        {
            _showReward.image.color = new Color(.5f,.5f,.5f,1f);
        }
        else
        {
            _showReward.image.color = new Color(1f, 1f, 1f, 1f);
        }

        if (GlobalAds.IsInterstitialAdLoaded)
        {
            _showInterstitial.image.color = new Color(.5f,.5f,.5f,1f);
        }
        else
        {
            _showInterstitial.image.color = new Color(1f, 1f, 1f, 1f);
        }
    }

    public void LoadReward()
    {
        GlobalAds.RequestRewardAd();
    }

    public void ShowRewarded()
    {
        GlobalAds.ShowRewardAd();
    }

    public void LoadBanner()
    {
        // Only the size is named, so the other banner parameters take their default values.
        GlobalAds.RequestBannerAd(size: BannerSize.SMART_BANNER);
    }

    public void ShowBanner()
    {
        GlobalAds.ShowBannerAd();
    }

    public void LoadInterstitial()
    {
        GlobalAds.RequestInterstitialAd();
    }

    public void ShowInterstitial()
    {
        GlobalAds.ShowInterstitialAd();
    }
}
