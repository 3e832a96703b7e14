// Stands in for the Facebook Audience Network SDK: banner, interstitial and rewarded video ads answering on the frame loop.
using System;
using System.Collections;
using UnityEngine;

namespace AudienceNetwork
{
	// What every ad kind shares: a load answers a frame later (failing with "No fill" for an empty placement id),
	// a shown ad logs its impression a frame later, and a disposed ad answers nothing more.
	public abstract class AdBase : IDisposable
	{
		protected readonly string placementId;
		bool disposed;

		protected AdBase(string placementId) { this.placementId = placementId; }

		/// <summary>
		/// Register has an empty body, and no click callback is ever raised in this stub; the SDK
		/// raises the click callbacks when the player taps the ad.
		/// </summary>
		public void Register(GameObject gameObject) { }

		public void Dispose() => disposed = true;

		/// <summary>
		/// Any non-empty placement id loads here a frame later with no request made, while the SDK
		/// fetches an ad over the network and can fail for other reasons.
		/// </summary>
		protected void Load(Action loaded, Action<string> failed) =>
			Later(() => { if (string.IsNullOrEmpty(placementId)) failed?.Invoke("No fill"); else loaded?.Invoke(); });

		protected void Impression(string kind, Action impression, Action then = null) => Later(() =>
		{
			Debug.Log("AudienceNetwork: " + kind + " impression, placement " + placementId);
			impression?.Invoke();
			if (then != null) then();
		});

		protected void Later(Action action) => Runner.Instance.StartCoroutine(After(action));

		IEnumerator After(Action action)
		{
			yield return null;
			if (!disposed) action();
		}

		sealed class Runner : MonoBehaviour
		{
			static Runner instance;

			internal static Runner Instance
			{
				get
				{
					if (instance == null)
					{
						var go = new GameObject("[AudienceNetwork]");
						DontDestroyOnLoad(go);
						instance = go.AddComponent<Runner>();
					}
					return instance;
				}
			}
		}
	}

	public class AdView : AdBase
	{
		public FBAdViewBridgeCallback AdViewDidLoad;
		public FBAdViewBridgeErrorCallback AdViewDidFailWithError;
		public FBAdViewBridgeCallback AdViewWillLogImpression;
		public FBAdViewBridgeCallback AdViewDidClick;
		readonly AdSize size;

		public AdView(string placementId, AdSize size) : base(placementId) { this.size = size; }

		public void LoadAd() => Load(() => AdViewDidLoad?.Invoke(), e => AdViewDidFailWithError?.Invoke(e));

		public void Show(AdPosition position) => Impression("banner " + size + " at " + position, () => AdViewWillLogImpression?.Invoke());

		public void Show(double y) => Impression("banner " + size + " at y " + y, () => AdViewWillLogImpression?.Invoke());
	}

	public class InterstitialAd : AdBase
	{
		public FBInterstitialAdBridgeCallback InterstitialAdDidLoad;
		public FBInterstitialAdBridgeErrorCallback InterstitialAdDidFailWithError;
		public FBInterstitialAdBridgeCallback InterstitialAdWillLogImpression;
		public FBInterstitialAdBridgeCallback InterstitialAdDidClick;
		public FBInterstitialAdBridgeCallback interstitialAdDidClose;
		public FBInterstitialAdBridgeCallback interstitialAdActivityDestroyed;

		public InterstitialAd(string placementId) : base(placementId) { }

		public void LoadAd() => Load(() => InterstitialAdDidLoad?.Invoke(), e => InterstitialAdDidFailWithError?.Invoke(e));

		/// <summary>
		/// The close comes by itself a frame after the impression here; the SDK raises it only when
		/// the player dismisses the ad.
		/// </summary>
		public void Show() => Impression("interstitial", () => InterstitialAdWillLogImpression?.Invoke(),
			() => Later(() => interstitialAdDidClose?.Invoke()));
	}

	public class RewardData
	{
		public string UserId;
		public string Currency;
	}

	public class RewardedVideoAd : AdBase
	{
		public FBRewardedVideoAdBridgeCallback RewardedVideoAdDidLoad;
		public FBRewardedVideoAdBridgeErrorCallback RewardedVideoAdDidFailWithError;
		public FBRewardedVideoAdBridgeCallback RewardedVideoAdWillLogImpression;
		public FBRewardedVideoAdBridgeCallback RewardedVideoAdDidClick;
		public FBRewardedVideoAdBridgeCallback RewardedVideoAdDidSucceed;
		public FBRewardedVideoAdBridgeCallback RewardedVideoAdDidFail;
		public FBRewardedVideoAdBridgeCallback RewardedVideoAdDidClose;
		public FBRewardedVideoAdBridgeCallback rewardedVideoAdActivityDestroyed;
		readonly RewardData rewardData;

		public RewardedVideoAd(string placementId) : base(placementId) { }

		public RewardedVideoAd(string placementId, RewardData rewardData) : base(placementId) { this.rewardData = rewardData; }

		public void LoadAd() => Load(() => RewardedVideoAdDidLoad?.Invoke(), e => RewardedVideoAdDidFailWithError?.Invoke(e));

		// Watched to the end: the impression, then the reward, then the close on a later frame.
		public void Show() => Impression("rewarded video", () => RewardedVideoAdWillLogImpression?.Invoke(), () =>
		{
			Debug.Log("AudienceNetwork: reward granted " + placementId + (rewardData != null ? " to " + rewardData.UserId + " in " + rewardData.Currency : ""));
			RewardedVideoAdDidSucceed?.Invoke();
			Later(() => RewardedVideoAdDidClose?.Invoke());
		});
	}
}

namespace AudienceNetwork.Utility
{
	public static class AdUtility
	{
		// The screen height in the points the banner is placed by.
		public static double Height() => Screen.height;
	}
}
