/*
 * Chooses an interstitial source from the ordered controller list set by SetSequences and exposes
 * the choice as CurrentController and CurrentInterstitial, which the parameterless Show uses. The
 * overloads that take an IAdController bypass both the list and the current selection and act
 * directly on the given controller's interstitial.
 */
namespace AdsSystem
{
    public class DefauldInterstitialRequester : IInterstitialRequester
    {
        private IAdController[] _adControllers;

        public IAdInterstitial CurrentInterstitial { get; private set; }
        public IAdController CurrentController { get; private set; }


        public void SetSequences(IAdController[] adControllers)
        {
            _adControllers = adControllers;
        }

        public void Show(System.Action shownCalback = null, System.Action hidedCalback = null)
        {
            if (CurrentInterstitial == null || _adControllers == null) return;
            CurrentInterstitial.Show(shownCalback, hidedCalback);
        }

        /// <summary>
        /// Does not update CurrentController or CurrentInterstitial, so a later parameterless Show
        /// still uses the earlier choice.
        /// </summary>
        public void Request(string id, IAdController adController, System.Action<bool> loadedCallback = null) 
        {
            if (adController == null) return;
            adController.Interstitial.Request(id, loadedCallback);
        }
        public void Show(IAdController adController, System.Action shownCalback = null, System.Action hidedCalback = null) 
        {
            if (adController == null) return;
            adController.Interstitial.Show(shownCalback, hidedCalback);
        }
        /// <summary>
        /// Preference order: any interstitial already loaded or loading is re-requested and becomes
        /// current, with the last such one winning. Otherwise the first controller is tried, then
        /// the second on failure when there are two. Lists of three or more with nothing loaded get
        /// no request.
        /// </summary>
        public void Request(System.Action<bool> loadedCallback = null)
        {
            if (_adControllers == null) return;
            bool sourceLoaded = false;

            foreach (var item in _adControllers)
            {
                if (item.Interstitial.IsLoaded || item.Interstitial.InRequesting)
                {
                    sourceLoaded = true;
                    CurrentController = item;
                    CurrentInterstitial = item.Interstitial;
                    item.Interstitial.Request(item.Ids.CurrentInterstitialID, loadedCallback);
                }
            }

            if (!sourceLoaded)
            {
                if (_adControllers.Length == 1)
                {
                    CurrentController = _adControllers[0];
                    CurrentInterstitial = _adControllers[0].Interstitial;
                    _adControllers[0].Interstitial.Request(_adControllers[0].Ids.CurrentInterstitialID, loadedCallback);
                } 
                else if (_adControllers.Length == 2)
                {
                    CurrentController = _adControllers[0];
                    CurrentInterstitial = _adControllers[0].Interstitial;
                    // The wrapper absorbs the first controller's failure, so loadedCallback hears
                    // either success from the first controller or the second controller's final
                    // result.
                    _adControllers[0].Interstitial.Request(_adControllers[0].Ids.CurrentInterstitialID, (result) =>
                    {
                        if (result) { loadedCallback?.Invoke(true); }
                        else
                        {
                            CurrentController = _adControllers[1];
                            CurrentInterstitial = _adControllers[1].Interstitial;
                            _adControllers[1].Interstitial.Request(_adControllers[1].Ids.CurrentInterstitialID, loadedCallback);
                        }
                    });
                }
            }
        }
    }
}
