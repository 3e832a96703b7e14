/*
 * Exposes purchase and restore entry points on a singleton that Start initialises. IsInitialized
 * always returns false, so Init has no effect, BuyRemoveAds ends at the not-initialized log, and
 * RestorePurchases logs and returns before its platform check.
 */
using System;
using UnityEngine;

namespace PurchasingSystem
{
    public class Purchaser : CrossSceneSingelton<Purchaser>
    {
        public static string Consumable = "consumable";
        public static string Subscription = "subscription";
        /// <summary>
        /// BuyRemoveAds uses this product id; it is a public instance field, so each instance can
        /// carry its own value.
        /// </summary>
        public string REMOVE_ADS_ID = "noads";

        private string kProductNameAppleSubscription = "com.unity3d.subscription.new";
        private string kProductNameGooglePlaySubscription = "com.unity3d.subscription.original";

        public Action OnPurchased;

        public bool Purchased;

        private void Start()
        {
            Init();
        }

        public void Init()
        {
            IsInitialized();
        }

        private bool IsInitialized()
        {
            return false;
        }

        public void BuyRemoveAds()
        {
            BuyProductID(REMOVE_ADS_ID);
        }

        private void BuyProductID(string productId)
        {
            if (!IsInitialized())
            {
                Debug.Log("BuyProductID FAIL. Not initialized.");
            }
        }

        public void RestorePurchases()
        {
            if (!IsInitialized())
            {
                Debug.Log("RestorePurchases FAIL. Not initialized.");
                return;
            }

            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer)
            {
                Debug.Log("RestorePurchases started ...");
            }
            else
            {
                Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            }
        }
    }
}
