/*
 * Startup strategy that repeats the base start sequence and adds cross promotion. It builds the
 * cross-promo request and show controllers, then requests an in-cut video alongside the banner,
 * interstitial and rewarded ads.
 */
using AdsSystem;
using CrossPromoSystem;
using SydaRo;
using SessionSystem;
using UnityEngine;
using Utils;

namespace GlobalAdsService
{
	public class CrossVideoInCutAndAds : DefauldGlobalAdController
	{
		public override void Init()
		{
			if (_inited)
				return;

			Galrotor.Init();

			Ads.Init();
			CrossPromo.Init();

			_crossPromoRequest = new BaseCrossPromoRequestController();
			_crossPromoShow = new BaseCrossPromoShowController();

			Ads.RequestBanner(BannerSize.SMART_BANNER, BannerPosition.BOTTOM, res => { Ads.ShowBanner(); });

			Ads.RequestInterstitial();
			Ads.RequestRewarded();

			CrossPromo.RequestVideoInCut();

			_inited = true;
		}
	}
}
