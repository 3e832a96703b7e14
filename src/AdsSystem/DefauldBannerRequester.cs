/*
 * Picks which ad controller serves the banner from an ordered list set by SetSequences, and
 * remembers the chosen controller and its banner so Show, Hide and UpdateBanner act on it. Request
 * prefers controllers whose banner is already loaded or loading. Otherwise it tries the first
 * controller and, when the list holds two, falls back to the second if the first reports failure.
 * SetSequences must run before the other calls, which return early while the list is null.
 */
namespace AdsSystem
{
    public class DefauldBannerRequester : IBannerRequester
    {

        private IAdController[] _adControllers;
        private IAdController _currentController;
        /// <summary>
        /// Set by Request, including inside the fallback callback, so it can change after Request
        /// has returned.
        /// </summary>
        public IAdBunner CurrentBanner;


        public void SetSequences(IAdController[] adControllers)
        {
            _adControllers = adControllers;
        }

        public void Show(System.Action shownCalback = null, System.Action hidedCalback = null)
        {
            if (CurrentBanner == null || _adControllers == null) return;
            CurrentBanner.Show(shownCalback, hidedCalback);
        }
        public void Hide()
        {
            if (CurrentBanner == null || _adControllers == null) return;
            // Hiding disposes the current banner, so showing it again needs a new Request.
            CurrentBanner.Dispose();
        }
        /// <summary>
        /// If the provider is the current one, every banner is disposed and a fresh bottom smart
        /// banner is requested and shown. Otherwise a request is made only when no banner in the
        /// list is loaded or loading. Request must have run first so that a current controller
        /// exists.
        /// </summary>
        public void UpdateBanner(AD_SOURCE provider)
        {
            if (_adControllers == null || provider == AD_SOURCE.NONE) return;

            if (_currentController.Source == provider)
            {
                foreach (var item in _adControllers) item.Banner.Dispose();
                // The callback ignores the load result and calls Show either way; Show then acts
                // on whichever CurrentBanner Request picked.
                Request(BannerSize.SMART_BANNER, BannerPosition.BOTTOM, (result) => { Show(); });
            }
            else
            {
                bool sourceLoaded = false;
                foreach (var item in _adControllers)
                {
                    if (item.Banner.IsLoaded || item.Banner.InRequesting) { sourceLoaded = true; }
                }
                if (!sourceLoaded) Request(BannerSize.SMART_BANNER, BannerPosition.BOTTOM, (result) => { Show(); });
            }

        }
        public void Request(BannerSize size = BannerSize.SMART_BANNER, BannerPosition position = BannerPosition.BOTTOM, System.Action<bool> loadedCallback = null)
        {
            if (_adControllers == null) return;
            bool sourceLoaded = false;

            // Every controller whose banner is loaded or loading is asked again and made current,
            // so if several qualify, the last one in the list ends up current.
            foreach (var item in _adControllers)
            {
                if (item.Banner.IsLoaded || item.Banner.InRequesting)
                {
                    sourceLoaded = true;
                    _currentController = item;
                    CurrentBanner = item.Banner;
                    item.Banner.Request(item.Ids.CurrentBannerID, size, position, loadedCallback);
                }
            }

            if (!sourceLoaded)
            {
                // Only lists of one or two controllers get a request here; a longer list with
                // nothing loaded leaves the banner untouched.
                if (_adControllers.Length == 1)
                {
                    _currentController = _adControllers[0];
                    CurrentBanner = _adControllers[0].Banner;
                    _adControllers[0].Banner.Request(_adControllers[0].Ids.CurrentBannerID, size, position, loadedCallback);
                } 
                else if (_adControllers.Length == 2)
                {
                    _currentController = _adControllers[0];
                    CurrentBanner = _adControllers[0].Banner;
                    _adControllers[0].Banner.Request(_adControllers[0].Ids.CurrentBannerID, size, position, (result) =>
                    {
                        // Example with AdMob then Facebook: AdMob reports false, so Facebook
                        // becomes current, and the caller's callback receives Facebook's result
                        // instead.
                        if (result) { loadedCallback?.Invoke(true); }
                        else
                        {
                            _currentController = _adControllers[1];
                            CurrentBanner = _adControllers[1].Banner;
                            _adControllers[1].Banner.Request(_adControllers[1].Ids.CurrentBannerID, size, position, loadedCallback);
                        }
                    });
                }
            }

        }
    }
}
