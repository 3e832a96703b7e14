/*
 * Strategy that routes the standard ads through IronSourceAds and keeps the base cross-promo path.
 * Init starts the SDKs and cross promo and asks only for an in-cut video. Interstitial, rewarded
 * and banner ads load only when the game requests them. The request overrides skip the base client
 * check and ad-ID setup. The show overrides pass callbacks straight through, so ApplicationStates
 * is not notified and nothing is re-requested after a close.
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
	public class IronSourceAdAndIncutController : DefauldGlobalAdController
	{
		public override bool AdsEnable
		{
			get { return !IronSourceAds.AdsDisabled; }
			set
			{
				if (value)
				{
					IronSourceAds.EnableAds();
				}
				else
				{
					IronSourceAds.DisableAds();
				}
			}
		}

		public override bool IsInterstitialAdLoaded
		{
			get { return IronSourceAds.IsInterstitialLoaded; }
		}

		public override bool IsRewardAdLoaded
		{
			get { return IronSourceAds.IsRewardLoaded; }
		}

		public override void Init()
		{
			if (_inited)
				return;

			Galrotor.Init();

			IronSourceAds.Init();
			CrossPromo.Init();

			_crossPromoRequest = new BaseCrossPromoRequestController();
			_crossPromoShow = new BaseCrossPromoShowController();

			CrossPromo.RequestVideoInCut();

			_inited = true;
		}

		public override void RequestInterstitialAd(Action<bool> onLoaded)
		{
			IronSourceAds.RequestInterstitial(onLoaded);
		}

		public override void RequestRewardAd(Action<bool> onLoaded)
		{
			IronSourceAds.RequestRewarded(onLoaded);
		}

		public override void RequestBannerAd(BannerSize size, BannerPosition position, Action<bool> loadedCallback)
		{
			IronSourceAds.RequestBanner(size, position, loadedCallback);
		}

		public override void ShowInterstitialAd(Action onShow, Action onClose)
		{
			IronSourceAds.ShowInterstitial(onShow, onClose);
		}

		public override void ShowRewardAd(Action onShow, Action onRewarded, Action onClosed)
		{
			// onClosed goes second and onRewarded third, the same slot order the base class uses
			// for Ads.ShowRewarded.
			IronSourceAds.ShowRewarded(onShow, onClosed, onRewarded);
		}

		public override void ShowBannerAd(Action onShow, Action onClose)
		{
			IronSourceAds.ShowBanner(onShow, onClose);
		}
	}
}
