/*
 * Splits cross-promo work into a request side and a show side. The request side loads an
 * interstitial or video in-cut, reports success, and then prepares an item that is already loaded.
 * The show side shows or closes each format. IGlobalAdController puts both behind one interface
 * together with the network banner, interstitial and rewarded calls. It adds load and shown flags,
 * a Session number, the current interstitial and rewarded sources, and a global AdsEnable switch.
 * A prepare call therefore follows a request whose callback reported true.
 */
using AdsSystem;
using CrossPromoSystem;
using System;

namespace GlobalAdsService
{
    /// <summary>
    /// Реализует запросы в кросс промо
    /// </summary>
    public interface ICrossPromoRequestController
    {
        /// <summary>
        /// Делает запрос на интер в кросс промо
        /// </summary>
        void RequestInterstitial(Action<bool> onLoaded);
        /// <summary>
        /// Делает запрос и пытается подгрузить видео кат на кросс промо
        /// </summary>
        void RequestVideoInCut(Action<bool> onLoaded);
        /// <summary>
        /// Подготавливает уже загруженное видео в кат
        /// </summary>
        /// <param name="onPrepared"></param>
        void PrepareVideoInCut(Action onPrepared);
        /// <summary>
        /// Подготавливает уже загруженный кросс интер
        /// </summary>
        /// <param name="onPrepared"></param>
        void PrepareInterstitial(Action onPrepared);
    }
    /// <summary>
    /// Реализует показ кросс промо.
    /// </summary>
    public interface ICrossPromoShowController
    {
        /// <summary>
        /// The close methods let the caller dismiss a cross-promo itself, apart from the onClose
        /// callback passed to the matching show method.
        /// </summary>
        void CloseVideoInCut();
        void CloseInterstitial();
        void ShowInterstitial(Action onShow, Action onClose);
        void ShowVideoInCut(Action onShow, Action onClose);
    }
    /// <summary>
    /// Основной контроллер рекламы, объединяющий запросы на баннеры, гриды, кросы, реварды и интерки.
    /// </summary>
    public interface IGlobalAdController
    {
        /// <summary>
        /// AdsEnable is the single switch for the whole controller, while each per-network
        /// IAdController keeps its own Disabled flag.
        /// </summary>
        bool AdsEnable { get; set; }
        int Session { get; }

        bool IsInterstitialAdLoaded { get; }
        bool IsRewardAdLoaded { get; }
        bool IsBannerAdLoaded { get; }
        bool IsInterstitialCrossPromoLoaded { get; }
        bool IsVideoInCutCrossPromoLoaded { get; }

        bool IsInterstitialCrossPromoShown { get; }
        bool IsVideoInCutCrossPromoShown { get; }

        /// <summary>
        /// Report which AD_SOURCE currently serves interstitial and rewarded ads; as two separate
        /// properties they can differ.
        /// </summary>
        AD_SOURCE CurrentInterstitialSource { get; }
        AD_SOURCE CurrentRewardedSource { get; }

        void Init();
        #region Admob, FB, UnityAds
        void RequestInterstitialAd(Action<bool> onLoaded);
        void RequestRewardAd(Action<bool> onLoaded);
        /// <summary>
        /// Takes the same size and position choices as IAdBunner.Request, but no unit id.
        /// </summary>
        void RequestBannerAd(BannerSize size, BannerPosition position, Action<bool> loadedCallback);
        void ShowInterstitialAd(Action onShow, Action onClose);
        /// <summary>
        /// Three callbacks let onRewarded signal a reward separately from onClosed.
        /// </summary>
        void ShowRewardAd(Action onShow, Action onRewarded, Action onClosed);
        void ShowBannerAd(Action onShow, Action onClose);
        void HideBannerAd();
        #endregion
        void RequestVideoInCutCrossPromo(Action<bool> onLoaded);
        void RequestInterstitialCrossPromo(Action<bool> onLoaded);
        #region Other Ad Source
        /// <summary>
        /// Takes the same three callbacks as ShowRewardAd.
        /// </summary>
        void ShowRewardOrInterAd(Action onShow, Action onRewarded, Action onClosed);
        #endregion

        void PrepareVideoInCut(Action onPrepared);
        void PrepareInterstitial(Action onPrepared);      
        void ShowInterstitialCrossPromo(Action onShow, Action onClose);
        void ShowVideoInCutCrossPromo(Action onShow, Action onClose);
        void CloseInterstitialCrossPromo();
        void CloseVideoInCutCrossPromo();
        /// <summary>
        /// Places the video in-cut in RectTransform terms: position, size and the minimum and
        /// maximum anchors, each a Vector2.
        /// </summary>
        void SetVideoInCutCrossPromoPosition(UnityEngine.Vector2 position, UnityEngine.Vector2 size, UnityEngine.Vector2 anchorMin, UnityEngine.Vector2 anchorMax);

    }
}
