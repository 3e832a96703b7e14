/*
 * Base strategy that drives the Ads and CrossPromo libraries; the other controllers override it
 * piece by piece. Init starts the SDKs once and preloads a banner, an interstitial and a rewarded
 * ad. When an interstitial or rewarded ad closes, the show wrappers notify ApplicationStates and
 * request a replacement. Cross-promo calls go through _crossPromoRequest and _crossPromoShow,
 * which only derived controllers assign. Session and first-launch state live in PlayerPrefs.
 */
using System;
using AdsSystem;
using CrossPromoSystem;
using SydaRo;
using SessionSystem;
using UnityEngine;
using Utils;

namespace GlobalAdsService
{
	public class DefauldGlobalAdController : IGlobalAdController
	{
		public virtual bool AdsEnable
		{
			get { return !Ads.AdsDisabled; }
			set
			{
				if (value)
				{
					Ads.EnableAds();
				}
				else
				{
					Ads.DisableAds();
				}
			}
		}

		/// <summary>
		/// The static flag raises the stored count once per process, on the first read, not on
		/// every read. GetInt gives 0 for a missing key, so the first launch reads 1. A stored 4
		/// becomes 5 and stays 5 for the rest of the run.
		/// </summary>
		public virtual int Session
		{
			get
			{
				if (!_incresedSession)
				{
					_incresedSession = true;
					PlayerPrefs.SetInt("SESSION", PlayerPrefs.GetInt("SESSION") + 1);
				}

				return PlayerPrefs.GetInt("SESSION");
			}
		}

		public virtual AD_SOURCE CurrentInterstitialSource
		{
			get { return Ads.CurrentInterstitialController.Source; }
		}

		public virtual AD_SOURCE CurrentRewardedSource
		{
			get { return Ads.CurrentRewardedController.Source; }
		}

		/// <summary>
		/// Always false in this controller.
		/// </summary>
		public virtual bool IsBannerAdLoaded
		{
			get { return false; }
		}

		public virtual bool IsInterstitialAdLoaded
		{
			get { return Ads.IsInterstitialLoaded; }
		}

		public virtual bool IsRewardAdLoaded
		{
			get { return Ads.IsRewardLoaded; }
		}

		public bool IsInterstitialCrossPromoLoaded
		{
			get { return CrossPromo.InterstitialLoaded; }
		}

		public bool IsVideoInCutCrossPromoLoaded
		{
			get { return CrossPromo.VideoIncutLoaded; }
		}

		public bool IsInterstitialCrossPromoShown
		{
			get { return CrossPromo.InterstitiaIsShown; }
		}

		public bool IsVideoInCutCrossPromoShown
		{
			get { return CrossPromo.VideoIncutIsShown; }
		}

		protected ICrossPromoRequestController _crossPromoRequest;
		protected ICrossPromoShowController _crossPromoShow;

		protected bool _inited;

		/// <summary>
		/// Static, so every controller instance in the process shares the one increment.
		/// </summary>
		private static bool _incresedSession;

		/// <summary>
		/// A missing key defaults to 1, so this reads true on a fresh install until something
		/// stores false.
		/// </summary>
		protected bool _isFirstStart
		{
			get { return PlayerPrefs.GetInt("IS_FIRST_START", 1) == 1 ? true : false; }
			set { PlayerPrefs.SetInt("IS_FIRST_START", value ? 1 : 0); }
		}

		public virtual void Init()
		{
			if (_inited)
				return;

			Galrotor.Init();

			Ads.Init();
			
			// The banner is shown as soon as its request reports back, whatever the result.
			Ads.RequestBanner(BannerSize.SMART_BANNER, BannerPosition.BOTTOM, res => { Ads.ShowBanner(); });

			Ads.RequestInterstitial();
			Ads.RequestRewarded();

			_inited = true;
		}

		public virtual void RequestInterstitialAd(Action<bool> onLoaded)
		{
			// When the client check fails, the request is dropped without notice and onLoaded
			// never fires.
			if (!SydaRo.Utils.IsClientTrust())
				return;

			Galrotor.SetUpAdIds();
			Ads.RequestInterstitial(onLoaded);
		}

		public virtual void RequestRewardAd(Action<bool> onLoaded)
		{
			if (!SydaRo.Utils.IsClientTrust())
				return;

			Galrotor.SetUpAdIds();
			Ads.RequestRewarded(onLoaded);
		}

		public virtual void RequestBannerAd(BannerSize size, BannerPosition position, Action<bool> loadedCallback)
		{
			if (!SydaRo.Utils.IsClientTrust())
				return;

			Galrotor.SetUpAdIds();
			Ads.RequestBanner(size, position, loadedCallback);
		}

		public virtual void ShowInterstitialAd(Action onShow, Action onClose)
		{
			Ads.ShowInterstitial(() =>
			{
				CrossSceneSingelton<ApplicationStates>.Instance.OnShowAd();
				onShow?.Invoke();
			}, () =>
			{
				// Close path: restore the app state, let the caller react, then preload the next
				// interstitial.
				CrossSceneSingelton<ApplicationStates>.Instance.OnCloseAd();
				onClose?.Invoke();
				Galrotor.SetUpAdIds();
				Ads.RequestInterstitial();
			});
		}

		public virtual void ShowRewardAd(Action onShow, Action onRewarded, Action onClosed)
		{
			// The second callback handles a close without reward and the third a granted reward.
			// Both restore the app state and request a fresh rewarded ad.
			Ads.ShowRewarded(() =>
			{
				CrossSceneSingelton<ApplicationStates>.Instance.OnShowAd();
				onShow?.Invoke();
			}, () =>
			{
				CrossSceneSingelton<ApplicationStates>.Instance.OnCloseAd();
				onClosed?.Invoke();
				Galrotor.SetUpAdIds();
				Ads.RequestRewarded();
			}, () =>
			{
				CrossSceneSingelton<ApplicationStates>.Instance.OnCloseAd();
				onRewarded?.Invoke();

				Galrotor.SetUpAdIds();
				Ads.RequestRewarded();
			});
		}

		public virtual void ShowBannerAd(Action onShow, Action onClose)
		{
			Ads.ShowBanner(onShow, onClose);
		}

		public virtual void HideBannerAd()
		{
			Ads.HideBanner();
		}

		public virtual void RequestVideoInCutCrossPromo(Action<bool> onLoaded)
		{
			// The caller hears the result first. Only a successful load goes on to prepare the
			// video, with no prepare callback.
			_crossPromoRequest.RequestVideoInCut(res =>
			{
				onLoaded?.Invoke(res);

				if (res)
				{
					PrepareVideoInCut(null);
				}
			});
		}

		public virtual void ShowRewardOrInterAd(Action onShow, Action onRewarded, Action onClosed)
		{
			// A loaded rewarded ad wins. Otherwise an interstitial is shown with onRewarded as its
			// close callback, so onClosed never runs on that path. With neither loaded, nothing is
			// shown and no callback fires.
			if (IsRewardAdLoaded)
				ShowRewardAd(onShow, onRewarded, onClosed);
			else if (IsInterstitialAdLoaded)
				ShowInterstitialAd(onShow, onRewarded);
		}

		public virtual void RequestInterstitialCrossPromo(Action<bool> onLoaded)
		{
			_crossPromoRequest.RequestInterstitial(res =>
			{
				onLoaded?.Invoke(res);

				if (res)
				{
					PrepareInterstitial(null);
				}
			});
		}

		public virtual void PrepareVideoInCut(Action onPrepared)
		{
			_crossPromoRequest.PrepareVideoInCut(onPrepared);
		}

		public virtual void PrepareInterstitial(Action onPrepared)
		{
			_crossPromoRequest.PrepareInterstitial(onPrepared);
		}

		public virtual void ShowInterstitialCrossPromo(Action onShow, Action onClose)
		{
			_crossPromoShow.ShowInterstitial(() =>
			{
				CrossSceneSingelton<ApplicationStates>.Instance.OnShowAd();
				onShow?.Invoke();
			}, () =>
			{
				CrossSceneSingelton<ApplicationStates>.Instance.OnCloseAd();
				onClose?.Invoke();
			});
		}

		public virtual void ShowVideoInCutCrossPromo(Action onShow, Action onClose)
		{
			// Unlike the interstitial cross promo, these callbacks pass through unwrapped, so
			// ApplicationStates is not told about show or close.
			_crossPromoShow.ShowVideoInCut(onShow, onClose);
		}

		public virtual void CloseInterstitialCrossPromo()
		{
			_crossPromoShow.CloseInterstitial();
		}

		public virtual void CloseVideoInCutCrossPromo()
		{
			_crossPromoShow.CloseVideoInCut();
		}

		public virtual void SetVideoInCutCrossPromoPosition(Vector2 position, Vector2 size, Vector2 anchorMin, Vector2 anchorMax)
		{
			CrossPromo.SetVideoInCutPosition(position, size, anchorMin, anchorMax);
		}
	}
}
