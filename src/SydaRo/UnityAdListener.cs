/*
 * Receives native ad callbacks through an AndroidJavaProxy and turns them into C# events. The
 * native side calls onLoaded, onClosed and onReward by those exact names. Loads and closes carry a
 * placement key such as admob_inter, which is matched against the network-prefixed names. This
 * also records whether the loaded rewarded or interstitial ad came from FB or ADMOB.
 */
using System;
using AdsSystem;
using UnityEngine;

namespace SydaRo
{
    public class UnityAdListener : AndroidJavaProxy
    {
        public event Action OnInterstitialLoaded;
        public event Action OnInterstitialClosed;
        public event Action OnBannerLoaded;
        public event Action OnRewordLoaded;
        public event Action OnRewordClosed;
        public event Action OnReworded;

        /// <summary>
        /// Both fields start as FB and change only when a matching load arrives, so they describe
        /// the last loaded ad.
        /// </summary>
        public AD_SOURCE InterstitialSource = AD_SOURCE.FB;
        public AD_SOURCE RewardedSource = AD_SOURCE.FB;

        public UnityAdListener()
            : base("com.galrotor.ext.ads.game.ads.interfaces.UnityAdCallback")
        {
        }


        /// <summary>
        /// Example: onLoaded("admob_rewarded") sets RewardedSource to ADMOB and raises
        /// OnRewordLoaded. A key that matches none of the six names is logged and otherwise
        /// ignored.
        /// </summary>
        public void onLoaded(string adType)
        {
            Debug.Log("ADS: LOADED: " + adType.ToUpper());
            if (adType == "facebook_rewarded" || adType == "admob_rewarded")
            {
                if (adType == "facebook_rewarded")
                {
                    RewardedSource = AD_SOURCE.FB;
                }
                else if (adType == "admob_rewarded")
                {
                    RewardedSource = AD_SOURCE.ADMOB;
                }

                OnRewordLoaded?.Invoke();
            }
            else if (adType == "facebook_banner" || adType == "admob_banner")
            {
                OnBannerLoaded?.Invoke();
            }
            else if (adType == "facebook_inter" || adType == "admob_inter")
            {
                if (adType == "facebook_inter")
                {
                    InterstitialSource = AD_SOURCE.FB;
                }
                else if (adType == "admob_inter")
                {
                    InterstitialSource = AD_SOURCE.ADMOB;
                }

                OnInterstitialLoaded?.Invoke();
            }
        }

        /// <summary>
        /// Banner keys raise nothing here, because the listener has no banner close event.
        /// </summary>
        public void onClosed(string adType)
        {
            Debug.Log("ADS: CLOSED: " + adType.ToUpper());
            if (adType == "facebook_rewarded" || adType == "admob_rewarded")
            {
                OnRewordClosed?.Invoke();
            }
            else if (adType == "facebook_inter" || adType == "admob_inter")
            {
                OnInterstitialClosed?.Invoke();
            }
        }

        public void onReward()
        {
            Debug.Log("ADS: REWARDED");
            OnReworded?.Invoke();
        }
    }
}
