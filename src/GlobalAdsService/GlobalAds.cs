/*
 * Static facade that forwards every ad call to one swappable IGlobalAdController and holds no
 * logic of its own. Until Init runs, calls go to an EmptyGlobalAdsController, so game code can
 * call into the facade at any time. Init swaps in the chosen strategy and runs its Init at once.
 * After that, every property and every request, show, hide and cross-promo call reaches that
 * strategy. Callbacks are passed through unchanged, so whether and when they fire is up to the
 * active controller.
 */
using System;
using UnityEngine;

namespace GlobalAdsService
{
	public static class GlobalAds
	{
		public static bool AdsEnable
		{
			get { return _globalAdController.AdsEnable; }
			set { _globalAdController.AdsEnable = value; }
		}

		/// <summary>
		/// Reading this can have a side effect: the default controller raises its stored session
		/// count on the first read in a process.
		/// </summary>
		public static int Session
		{
			get { return _globalAdController.Session; }
		}

		public static AdsSystem.AD_SOURCE CurrentInterstitialSource
		{
			get { return _globalAdController.CurrentInterstitialSource; }
		}

		public static AdsSystem.AD_SOURCE CurrentRewardSource
		{
			get { return _globalAdController.CurrentRewardedSource; }
		}

		public static bool IsInterstitialAdLoaded
		{
			get { return _globalAdController.IsInterstitialAdLoaded; }
		}

		public static bool IsBannerAdLoaded
		{
			get { return _globalAdController.IsBannerAdLoaded; }
		}

		public static bool IsRewardAdLoaded
		{
			get { return _globalAdController.IsRewardAdLoaded; }
		}

		public static bool IsInterstitialCrossPromoLoaded
		{
			get { return _globalAdController.IsInterstitialCrossPromoLoaded; }
		}

		public static bool IsVideoInCutCrossPromoLoaded
		{
			get { return _globalAdController.IsVideoInCutCrossPromoLoaded; }
		}

		public static bool IsInterstitialCrossPromoShown
		{
			get { return _globalAdController.IsInterstitialCrossPromoShown; }
		}

		public static bool IsVideoInCutCrossPromoShown
		{
			get { return _globalAdController.IsVideoInCutCrossPromoShown; }
		}

		/// <summary>
		/// Starts as an empty controller so calls made before Init still have a target; Init
		/// replaces it.
		/// </summary>
		private static IGlobalAdController _globalAdController = new EmptyGlobalAdsController();

		/// <summary>
		/// Calling this again swaps in the new controller and runs its Init. Each controller's own
		/// _inited flag only guards repeat calls on the same instance.
		/// </summary>
		public static void Init(IGlobalAdController globalAdController)
		{
			_globalAdController = globalAdController;
			_globalAdController.Init();
		}

		/// <summary>
		/// onLoaded is optional, and whether it fires when a request is skipped depends on the
		/// controller.
		/// </summary>
		public static void RequestInterstitialAd(Action<bool> onLoaded = null)
		{
			_globalAdController.RequestInterstitialAd(onLoaded);
		}

		public static void RequestRewardAd(Action<bool> onLoaded = null)
		{
			_globalAdController.RequestRewardAd(onLoaded);
		}

		/// <summary>
		/// The defaults ask for a smart banner at the bottom, the same layout the controllers
		/// request on start.
		/// </summary>
		public static void RequestBannerAd(AdsSystem.BannerSize size = AdsSystem.BannerSize.SMART_BANNER, AdsSystem.BannerPosition position = AdsSystem.BannerPosition.BOTTOM, Action<bool> loadedCallback = null)
		{
			_globalAdController.RequestBannerAd(size, position, loadedCallback);
		}

		public static void ShowInterstitialAd(Action onShow = null, Action onClose = null)
		{
			_globalAdController.ShowInterstitialAd(onShow, onClose);
		}

		public static void ShowRewardAd(Action onShow = null, Action onRewarded = null, Action onClosed = null)
		{
			_globalAdController.ShowRewardAd(onShow, onRewarded, onClosed);
		}

		public static void ShowBannerAd(Action onShow = null, Action onClose = null)
		{
			_globalAdController.ShowBannerAd(onShow, onClose);
		}

		public static void RequestVideoInCutCrossPromo(Action<bool> onLoaded = null)
		{
			_globalAdController.RequestVideoInCutCrossPromo(onLoaded);
		}

		public static void RequestInterstitialCrossPromo(Action<bool> onLoaded = null)
		{
			_globalAdController.RequestInterstitialCrossPromo(onLoaded);
		}

		public static void ShowInterstitialCrossPromo(Action onShow = null, Action onClose = null)
		{
			_globalAdController.ShowInterstitialCrossPromo(onShow, onClose);
		}

		public static void ShowVideoInCutCrossPromo(Action onShow = null, Action onClose = null)
		{
			_globalAdController.ShowVideoInCutCrossPromo(onShow, onClose);
		}
		
		/// <summary>
		/// Prefers a rewarded ad and falls back to an interstitial; which callbacks each branch
		/// fires is set by the controller.
		/// </summary>
		public static void ShowRewardOrInterAd(Action onShow = null, Action onRewarded = null, Action onClosed = null)
		{
			_globalAdController.ShowRewardOrInterAd(onShow, onRewarded, onClosed);
		}

		public static void HideBannerAd()
		{
			_globalAdController.HideBannerAd();
		}

		public static void PrepareVideoInCut(Action onPrepared = null)
		{
			_globalAdController.PrepareVideoInCut(onPrepared);
		}

		public static void PrepareInterstitial(Action onPrepared = null)
		{
			_globalAdController.PrepareInterstitial(onPrepared);
		}

		public static void CloseInterstitialCrossPromo()
		{
			_globalAdController.CloseInterstitialCrossPromo();
		}

		public static void CloseVideoInCutCrossPromo()
		{
			_globalAdController.CloseVideoInCutCrossPromo();
		}

		/// <summary>
		/// Forwards the in-cut video layout as position, size and the two anchor corners, in that
		/// order.
		/// </summary>
		public static void SetVideoInCutCrossPromoPosition(Vector2 position, Vector2 size, Vector2 anchorMin, Vector2 anchorMax)
		{
			_globalAdController.SetVideoInCutCrossPromoPosition(position, size, anchorMin, anchorMax);
		}
	}
}
