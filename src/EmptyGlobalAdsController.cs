/*
 * Implements IGlobalAdController without doing anything. Every load or shown flag reads false,
 * both ad sources report NONE and Session is 0. Each request, show, hide, prepare and cross-promo
 * method has an empty body and never invokes the callbacks it is given. Most members are virtual,
 * so a subclass can override only the parts it needs.
 */
using UnityEngine;
using AdsSystem;
using GlobalAdsService;

public class EmptyGlobalAdsController : IGlobalAdController
{
    protected ICrossPromoRequestController _crossPromoRequest;
    protected ICrossPromoShowController _crossPromoShow;
    protected bool _inited;

    /// <summary>
    /// Always reads false, and any assigned value is discarded.
    /// </summary>
    public virtual bool AdsEnable { get => false; 
        set { }
    }
    public virtual int Session => 0;

    public virtual AD_SOURCE CurrentInterstitialSource => AD_SOURCE.NONE;
    public virtual AD_SOURCE CurrentRewardedSource => AD_SOURCE.NONE;

    public virtual bool IsBannerAdLoaded => false;
    public virtual bool IsInterstitialAdLoaded => false;
    public virtual bool IsRewardAdLoaded => false;

    /// <summary>
    /// These cross-promo flags are not virtual, so a subclass cannot override them, and they read
    /// false when called through this class.
    /// </summary>
    public  bool IsInterstitialCrossPromoLoaded => false;
    public  bool IsVideoInCutCrossPromoLoaded => false;

    public  bool IsInterstitialCrossPromoShown => false;

    public  bool IsVideoInCutCrossPromoShown => false;

    /// <summary>
    /// Stored in PlayerPrefs under IS_FIRST_START. When nothing is stored, the default 1 makes it
    /// read true, and assigning false writes 0.
    /// </summary>
    protected bool _isFirstStart { get => PlayerPrefs.GetInt("IS_FIRST_START", 1) == 1 ? true : false; set => PlayerPrefs.SetInt("IS_FIRST_START", value ? 1 : 0); }

    public virtual void Init()
{
 
    // Only the first call sets _inited, and later calls return at once. An override that calls
    // base.Init() first will therefore find _inited already true.
    if (_inited) return; _inited = true;
}


    /// <summary>
    /// The request and show methods below never call onLoaded, onShow or onClose, so a caller that
    /// waits on those callbacks gets no answer from this controller.
    /// </summary>
    public virtual void RequestInterstitialAd(System.Action<bool> onLoaded)
    {
        
    }

    public virtual void RequestRewardAd(System.Action<bool> onLoaded)
    {
       
    }

    public virtual void RequestBannerAd(BannerSize size, BannerPosition position,System.Action<bool> loadedCallback)
    {
      
    }


    public virtual void ShowInterstitialAd(System.Action onShow, System.Action onClose)
    {
       
    }

    public virtual void ShowRewardAd(System.Action onShow, System.Action onRewarded, System.Action onClosed)
    {
       
    }

    public virtual void ShowBannerAd(System.Action onShow, System.Action onClose)
    {
      
    }

    public virtual void HideBannerAd()
    {
      
    }


    public virtual void ShowRewardOrInterAd(System.Action onShow, System.Action onRewarded, System.Action onClosed)
    {
       
    }

    //CrossPromo
    public virtual void RequestVideoInCutCrossPromo(System.Action<bool> onLoaded)
    {
        
    }

    public virtual void RequestInterstitialCrossPromo(System.Action<bool> onLoaded)
    {

    }

    public virtual void PrepareVideoInCut(System.Action onPrepared)
    {
      
    }

    public virtual void PrepareInterstitial(System.Action onPrepared)
    {
       
    }

    public virtual void ShowInterstitialCrossPromo(System.Action onShow, System.Action onClose)
    {
       
    }

    public virtual void ShowVideoInCutCrossPromo(System.Action onShow, System.Action onClose)
    {
     
    }

    public virtual void CloseInterstitialCrossPromo()
    {
        
    }

    public virtual void CloseVideoInCutCrossPromo()
    {
     
    }

    public virtual void SetVideoInCutCrossPromoPosition(Vector2 position, Vector2 size, Vector2 anchorMin, Vector2 anchorMax)
    {
        
    }




}
