// Stands in for the Google Mobile Ads plug-in's InterstitialAd: a one-show full-screen ad.
using System;
using GoogleMobileAds.Common;

namespace GoogleMobileAds.Api
{
    public class InterstitialAd
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;

        private readonly string _adUnitId;
        private bool _loaded;
        private bool _destroyed;

        public InterstitialAd(string adUnitId)
        {
            _adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            AdNetwork.Load(_adUnitId, () =>
            {
                if (_destroyed) return;
                _loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            }, error =>
            {
                if (!_destroyed) OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = error });
            });
        }

        public bool IsLoaded()
        {
            return _loaded;
        }

        public void Show()
        {
            if (!_loaded || _destroyed) return;
            _loaded = false;
            // The ad closes by itself a frame after it opens here; in the plug-in OnAdClosed waits
            // for the player to dismiss it.
            AdNetwork.Show("interstitial", _adUnitId,
                () => OnAdOpening?.Invoke(this, EventArgs.Empty),
                () => OnAdClosed?.Invoke(this, EventArgs.Empty));
        }

        public void Destroy()
        {
            _destroyed = true;
            _loaded = false;
        }
    }
}
