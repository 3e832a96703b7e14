/*
 * Strategy that may show an AdMob interstitial as a splash right after launch. On first launch it
 * sets a 96-hour end time on DayTracker, and on every start it gives the interstitial 8 seconds on
 * LoadInterTracker. A splash is tried only while DayTracker has not ended and ReloadAppTracker
 * has. A shown splash sets ReloadAppTracker to 15 minutes.
 */
using AdsSystem;
using CrossPromoSystem;
using SydaRo;
using SessionSystem;
using UnityEngine;
using Utils;

namespace GlobalAdsService
{
	public class SplashAdInter : DefauldGlobalAdController
	{
		public DateTracker DayTracker = new DateTracker("SHOW_INTER_TIME");
		public DateTracker ReloadAppTracker = new DateTracker("SHOW_INTER_RELOAD_TIME");
		public DateTracker LoadInterTracker = new DateTracker("LOAD_INTER_TIME");

		public bool WillShowInter = true;
		
		private string _id;

		public override void Init()
		{
			if (_inited)
				return;

			Galrotor.Init();

			Ads.Init();
			CrossPromo.Init();

			Ads.RequestBanner(BannerSize.SMART_BANNER, BannerPosition.BOTTOM, res => { Ads.ShowBanner(); });
			Ads.RequestRewarded();
			
			LoadInterTracker.SetEndTime(hours: 0, minutes:0, seconds: 8);  
  
			if (_isFirstStart)
			{
				_isFirstStart = false;
				DayTracker.SetEndTime(hours: 96);
			}
  
			Debug.Log("Time to show interstitial ended: " + DayTracker.TimeEnded);
			Debug.Log("Time to app reload interstitial ended: " + ReloadAppTracker.TimeEnded);
        
			var interController = Ads.AdMob; 

			_id = Galrotor.GetPlacementByKey("admob_inter_splash"); 
       
			if (!DayTracker.TimeEnded && ReloadAppTracker.TimeEnded)
			{ 
				WillShowInter = true;
				Ads.RequestInterstitial(_id, interController, res =>
				{ 
					if (!res)
					{ 
						WillShowInter = false;
					}
                    
					// The splash is shown only if the ad loaded before the 8 seconds ran out. A
					// late load sets the reload timer to one second instead, and WillShowInter
					// stays true.
					if (!LoadInterTracker.TimeEnded & res)
					{    
						ReloadAppTracker.SetEndTime(hours: 0, minutes: 15);
						Ads.ShowInterstitial(interController, () =>
						{
						}, () => {
                    
							Ads.RequestInterstitial();
						});
					}
					else
					{
						ReloadAppTracker.SetEndTime(hours: 0, seconds: 1);
					}
				}); 
			}
			else
			{
				Ads.RequestInterstitial();
				WillShowInter = false;
			}
          
			_inited = true;
		}
	}
}
