/*
 * Sets the interstitial requester contract: requests go through the network sequence, or straight
 * to one given controller, and Show uses whichever the matching request chose.
 */
namespace AdsSystem
{
    public interface IInterstitialRequester
    {
        IAdInterstitial CurrentInterstitial { get; }
        IAdController CurrentController { get; }
        void SetSequences(IAdController[] adControllers);
        void Request(System.Action<bool> loadedCallback = null);
        void Request(string id, IAdController adController, System.Action<bool> loadedCallback = null);
        void Show(System.Action shownCalback = null, System.Action hidedCalback = null);
        void Show(IAdController adController, System.Action shownCalback = null, System.Action hidedCalback = null);
    }
}
