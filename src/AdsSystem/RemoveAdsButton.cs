/*
 * Unity button component that starts the remove-ads purchase and hides itself once the purchase is
 * known. It listens to Purchaser.Instance.OnPurchased while enabled. On enable it also checks
 * whether the purchase already happened, so the button disappears even if the purchase was made
 * while this object was inactive.
 */
using PurchasingSystem;
using UnityEngine;
using UnityEngine.UI;

namespace AdsSystem
{
    public class RemoveAdsButton : MonoBehaviour
    {
        private Button _thisButton;

        private void Purchase()
        {
            SydaRo.Logger.LogFacebookEvent("REMOVE_ADS_CLICK");
            GameAnalytics.GameLog.LogActionEvent(GameAnalytics.GAME_ACTION.REMOVE_ADS_CLICK.ToString());
            Purchaser.Instance.BuyRemoveAds();
        }

        private void OnPurchased()
        {
            // Turns ads off through Ads.DisableAds before hiding the button.
            Ads.DisableAds();
            Hide();
        }

        private void OnEnable()
        {
            // The click handler is added only on the first enable, so re-enabling does not attach
            // Purchase twice.
            if (_thisButton == null)
            {
                _thisButton = GetComponent<Button>();
                _thisButton.onClick.AddListener(Purchase);
            }

            if (Purchaser.Instance != null) Purchaser.Instance.OnPurchased += OnPurchased;

            // Hide deactivates the object, which makes Unity call OnDisable and remove the handler
            // that was just added.
            if (Purchaser.Instance != null && Purchaser.Instance.Purchased) OnPurchased();
        }
        private void OnDisable()
        {
            if (Purchaser.Instance != null) Purchaser.Instance.OnPurchased -= OnPurchased;
        }

        public void Hide() { gameObject.SetActive(false); }
        public void Show() { gameObject.SetActive(true); }
    }
}
