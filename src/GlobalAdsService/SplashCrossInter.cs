/*
 * Strategy that opens the first launch with a cross-promo interstitial. The promo is shown
 * whatever its load result. Only its close clears the first-start flag and requests a banner that
 * shows on load, so a launch where it never closes repeats the splash. Later launches just show
 * the banner.
 */
using AdsSystem;
using CrossPromoSystem;
using SydaRo;
using SessionSystem;
using UnityEngine;
using Utils;

namespace GlobalAdsService
{
	public class SplashCrossInter : DefauldGlobalAdController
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

			if (_isFirstStart)
			{
				Ads.RequestBanner();

				_crossPromoRequest.RequestInterstitial(res =>
				{
					ShowInterstitialCrossPromo(null, () =>
					{
						_isFirstStart = false;
						Ads.RequestBanner(BannerSize.SMART_BANNER, BannerPosition.BOTTOM, bannerLoaded => { Ads.ShowBanner(); });
					});
				});
			}
			else
			{
				Ads.RequestBanner(BannerSize.SMART_BANNER, BannerPosition.BOTTOM, res => { Ads.ShowBanner(); });
			}

			CrossPromo.RequestVideoInCut();

			Ads.RequestInterstitial();
			Ads.RequestRewarded();

			_inited = true;
		}
	}
}
