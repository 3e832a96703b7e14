/*
 * Selects the rewarded-ad source the same way the interstitial requester does: a reward already
 * loaded or loading wins, otherwise the first controller is tried, with a fall back to the second
 * on failure. The choice is kept in CurrentController and CurrentReward, and Show forwards its
 * three callbacks to CurrentReward.
 */
namespace AdsSystem
{
    public class DefauldRewardRequester : IRewardRequester
    {
        private IAdController[] _adControllers;

        public IAdReward CurrentReward { get; private set; }
        public IAdController CurrentController { get; private set; }


        public void SetSequences(IAdController[] adControllers)
        {
            _adControllers = adControllers;
        }

        /// <summary>
        /// Does nothing until both SetSequences and a Request have run, since only Request assigns
        /// CurrentReward.
        /// </summary>
        public void Show(System.Action shownCallback = null, System.Action closedCallback = null, System.Action watchedCallback = null)
        {
            if (CurrentReward == null || _adControllers == null) return;
            CurrentReward.Show(shownCallback, closedCallback, watchedCallback);
        }

        public void Request(System.Action<bool> loadedCallback = null)
        {
            if (_adControllers == null) return;
            bool sourceLoaded = false;

            foreach (var item in _adControllers)
            {
                if (item.Reward.IsLoaded || item.Reward.InRequesting)
                {
                    sourceLoaded = true;
                    CurrentController = item;
                    CurrentReward = item.Reward;
                    item.Reward.Request(item.Ids.CurrentRewardID, loadedCallback);
                }
            }

            if (!sourceLoaded)
            {
                if (_adControllers.Length == 1)
                {
                    CurrentController = _adControllers[0];
                    CurrentReward = _adControllers[0].Reward;
                    _adControllers[0].Reward.Request(_adControllers[0].Ids.CurrentRewardID, loadedCallback);
                } 
                else if (_adControllers.Length == 2)
                {
                    // CurrentReward points at the first controller while its request is pending,
                    // so a Show during that time goes to it even if it later fails and the second
                    // controller is chosen.
                    CurrentController = _adControllers[0];
                    CurrentReward = _adControllers[0].Reward;
                    _adControllers[0].Reward.Request(_adControllers[0].Ids.CurrentRewardID, (result) =>
                    {
                        // A false from the first controller never reaches loadedCallback; it
                        // triggers the second controller's request, whose result is passed through
                        // unchanged.
                        if (result) { loadedCallback?.Invoke(true); }
                        else
                        {
                            CurrentController = _adControllers[1];
                            CurrentReward = _adControllers[1].Reward;
                            _adControllers[1].Reward.Request(_adControllers[1].Ids.CurrentRewardID, loadedCallback);
                        }
                    });
                }
            }
        }
    }
}
