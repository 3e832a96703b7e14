/*
 * Sets the rewarded requester contract: requests go through the network sequence and Show uses the
 * rewarded ad of the network that the last request chose.
 */
namespace AdsSystem
{
    public interface IRewardRequester
    {
        IAdReward CurrentReward { get; }
        IAdController CurrentController { get; }
        void SetSequences(IAdController[] adControllers);
        void Request(System.Action<bool> loadedCallback = null);
        void Show(System.Action shownCallback = null, System.Action closedCallback = null, System.Action watchedCallback = null);
    }
}
