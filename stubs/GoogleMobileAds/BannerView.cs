// Stands in for the Google Mobile Ads plug-in's BannerView: a banner of a size at a screen position, shown until destroyed.
using System;
using GoogleMobileAds.Common;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class BannerView
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        private readonly string _adUnitId;
        private readonly AdSize _size;
        private readonly AdPosition _position;
        private bool _destroyed;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            _adUnitId = adUnitId;
            _size = adSize;
            _position = position;
        }

        /// <summary>
        /// Loading logs no impression here, while the plug-in puts a loaded banner on screen by
        /// itself without a call to Show.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            AdNetwork.Load(_adUnitId, () =>
            {
                if (!_destroyed) OnAdLoaded?.Invoke(this, EventArgs.Empty);
            }, error =>
            {
                if (!_destroyed) OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = error });
            });
        }

        public void Show()
        {
            if (_destroyed) return;
            Debug.Log("GoogleMobileAds: banner " + _size.Width + "x" + _size.Height + " at " + _position + " impression, ad unit " + _adUnitId);
        }

        public void Destroy()
        {
            _destroyed = true;
        }
    }
}
