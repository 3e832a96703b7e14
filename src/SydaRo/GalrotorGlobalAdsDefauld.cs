/*
 * Bridges the shared global ad controller to AdManagerGalrotor. Init wires the manager's listener
 * events to private handlers, and each handler invokes the matching single-slot Action field. The
 * public Show and Request methods clear that field and then store the caller's callback in it, so
 * only the latest request for each ad type is notified. The Show methods also bracket an ad with
 * ApplicationStates OnShowAd and OnCloseAd. On first start, Init chains a cross-promo interstitial
 * and then a bottom banner; otherwise it goes straight to the banner.
 */
using System;
using AdsSystem;
using SessionSystem;

namespace SydaRo
{
    /// <summary>
    /// Adapter that routes the base ad controller's calls to AdManagerGalrotor and turns its
    /// listener events into per-request callbacks held in the fields below.
    /// </summary>
    public class GalrotorGlobalAdsDefauld : GlobalAdsService.DefauldGlobalAdController
    {
        /// <summary>
        /// Each of these fields holds at most the callback of the latest request or show call. The
        /// methods below reset the field to null before adding, so an earlier caller's callback is
        /// dropped.
        /// </summary>
        private Action _onInterstitialLoaded = null;
        private Action _onInterstitialClosed = null;
        private Action _onBannerLoaded = null;

        private Action _onRewordLoaded;
        private Action _onRewordClosed;
        private Action _onReworded;

        public override AD_SOURCE CurrentInterstitialSource => AdManagerGalrotor.AdListener.InterstitialSource;
        public override AD_SOURCE CurrentRewardedSource => AdManagerGalrotor.AdListener.RewardedSource;

        public override bool IsInterstitialAdLoaded => AdManagerGalrotor.IsInterstitialReady;

        public override bool IsRewardAdLoaded => AdManagerGalrotor.IsRewardedReady;

        public override bool IsBannerAdLoaded => AdManagerGalrotor.IsBannerReady;

        public override void Init()
        {
            // _inited comes from the base controller. A second Init would otherwise subscribe the
            // handlers again, and each callback would then fire twice.
            if (_inited) return;
            
            // Galrotor.Init runs first because it sets placement ids and the request type that the
            // ad manager reads.
            Galrotor.Init();
            AdManagerGalrotor.Init();
            CrossPromoSystem.CrossPromo.Init();

            // Every listener event is routed to a handler that only forwards to the matching
            // field, so replacing a field changes who hears the event without resubscribing.
            AdManagerGalrotor.AdListener.OnReworded += OnReworded;
            AdManagerGalrotor.AdListener.OnRewordLoaded += OnRewardLoaded;
            AdManagerGalrotor.AdListener.OnRewordClosed += OnRewardClosed;
            AdManagerGalrotor.AdListener.OnBannerLoaded += OnBannerLoaded;
            AdManagerGalrotor.AdListener.OnInterstitialClosed += OnInterstitialClosed;
            AdManagerGalrotor.AdListener.OnInterstitialLoaded += OnInterstitialLoaded;

            
            _crossPromoRequest = new GlobalAdsService.BaseCrossPromoRequestController();
            _crossPromoShow = new GlobalAdsService.BaseCrossPromoShowController();

            // Clearing _isFirstStart means only this run chains the cross-promo interstitial. The
            // banner is then requested only after the cross-promo closes, and not at all if the
            // cross-promo request reports false.
            if (_isFirstStart)
            {
                _isFirstStart = false;
                _crossPromoRequest.RequestInterstitial(res =>
                {
                    if (res)
                    {
                        ShowInterstitialCrossPromo(null, () =>
                        {
                            RequestBannerAd(BannerSize.BANNER_300X250, BannerPosition.BOTTOM, bannerLoaded =>
                            {
                                ShowBannerAd(null, null);
                            });
                        });
                    }
                });
            }
            else
            {
                // The show waits until RequestBannerAd reports a loaded banner. That happens at
                // once if a banner is already ready; otherwise it happens when the listener raises
                // OnBannerLoaded.
                RequestBannerAd(BannerSize.BANNER_300X250, BannerPosition.BOTTOM, (bannerLoaded =>
                    {
                        ShowBannerAd(null, null);
                    }));
            }

            // A cut video is requested whichever banner path ran, and no callback is given.
            _crossPromoRequest.RequestVideoInCut(null);
            
            _inited = true;
        }
        
        private void OnInterstitialLoaded()
        {
            _onInterstitialLoaded?.Invoke();
        }

        private void OnInterstitialClosed()
        {
            _onInterstitialClosed?.Invoke();
        }

        private void OnBannerLoaded()
        {
            _onBannerLoaded?.Invoke();
        }
        
        private void OnReworded()
        {
           _onReworded?.Invoke();
        }

        private void OnRewardClosed()
        {
            _onRewordClosed?.Invoke();
        }

        private void OnRewardLoaded()
        {
            _onRewordLoaded?.Invoke();
        }

        public override void ShowInterstitialAd(Action onShow, Action onClose)
        {
            // Clearing the field first replaces any close callback from an earlier show, so only
            // this caller's onClose runs when the interstitial closes. onShow is not invoked here.
            _onInterstitialClosed = null;
            
            _onInterstitialClosed += () =>
            {
                onClose?.Invoke();

                ApplicationStates.Instance.OnCloseAd();
            };
            
            // OnShowAd is signalled only when an interstitial is ready, but the show call below is
            // made either way.
            if (IsInterstitialAdLoaded)
                ApplicationStates.Instance.OnShowAd();
            
            AdManagerGalrotor.ShowInterstitial();
        }

        public override void ShowRewardAd(Action onShow, Action onRewarded, Action onClosed)
        {
            // Both reward callbacks are replaced, so callbacks from an earlier rewarded show no
            // longer fire.
            _onRewordClosed = null;
            _onReworded = null;
            
            if (IsRewardAdLoaded)
                ApplicationStates.Instance.OnShowAd();
            
            _onRewordClosed += () =>
            {
                onClosed?.Invoke();
                ApplicationStates.Instance.OnCloseAd();
            };

            _onReworded += () =>
            {
                onRewarded?.Invoke();
                ApplicationStates.Instance.OnCloseAd();
            };
            
            // Passing false separates this method from ShowRewardOrInterAd, which passes true and
            // also treats a ready interstitial as showable.
            AdManagerGalrotor.ShowReward(false);
        }

        public override void ShowRewardOrInterAd(Action onShow, Action onRewarded, Action onClosed)
        {
            _onRewordClosed = null;
            _onReworded = null;
            
            if (IsRewardAdLoaded || IsInterstitialAdLoaded)
                ApplicationStates.Instance.OnShowAd();
            
            _onRewordClosed += () =>
            {
                onClosed?.Invoke();
                ApplicationStates.Instance.OnCloseAd();
            };

            _onReworded += () =>
            {
                onRewarded?.Invoke();
                ApplicationStates.Instance.OnCloseAd();
            };
            
            AdManagerGalrotor.ShowReward(true);
        }

        /// <summary>
        /// onShow and onClose are not used; the manager shows the banner without callbacks.
        /// </summary>
        public override void ShowBannerAd(Action onShow, Action onClose)
        {
            AdManagerGalrotor.ShowBanner();
        }

        public override void HideBannerAd()
        {
            AdManagerGalrotor.HideBannerAd();
        }

        public override void RequestInterstitialAd(Action<bool> onLoaded)
        {
            // Example: if no interstitial is ready, the callback is parked until the listener's
            // load event fires it with true. A second request before that replaces the first
            // callback, so the first caller is not told. The callback is only ever invoked with
            // true.
            _onInterstitialLoaded = null;
            if (IsInterstitialAdLoaded)
            {
                onLoaded?.Invoke(true);
            }
            else
            {
                _onInterstitialLoaded += () =>
                {
                    onLoaded?.Invoke(true);
                };
            }
        }

        public override void RequestRewardAd(Action<bool> onLoaded)
        {
            // This follows the same pattern as RequestInterstitialAd, but for the rewarded slot
            // and the OnRewordLoaded event.
            _onRewordLoaded = null;
            if (IsRewardAdLoaded)
            {
                onLoaded?.Invoke(true);
            }
            else
            {
                _onRewordLoaded += () =>
                {
                    onLoaded?.Invoke(true);
                };
            }
        }

        public override void RequestBannerAd(BannerSize size, BannerPosition position, Action<bool> loadedCallback)
        {
            // size and position are not passed on. Only readiness is checked, and the callback
            // either fires at once or is parked for OnBannerLoaded.
            _onBannerLoaded = null;
            if (IsBannerAdLoaded)
            {
                loadedCallback?.Invoke(true);
            }
            else
            {
                _onBannerLoaded += () =>
                {
                    loadedCallback?.Invoke(true);
                };
            }
        }
    }
}
