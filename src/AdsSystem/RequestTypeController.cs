/*
 * Turns a chosen AdsRequestType into the ordered controller lists handed to the banner,
 * interstitial and rewarded requesters, and each branch gives all three the same order. RANDOM is
 * first resolved through RandomProvider. RandomProvider rolls a main network once and stores it in
 * PlayerPrefs under "MainAd", so repeated reads and later launches return the same network until
 * that key is removed. Types that include Unity get either a Facebook-only list or no call at all,
 * as the existing note explains.
 */
using UnityEngine;

namespace AdsSystem
{
    public static class RequestTypeController
    {
        public static AD_SOURCE RandomProvider
        {
            get
            {
                // Roll example: n = 20 gives ADMOB; n = 50 gives FB, since 33.3 ≤ 50 < 66.6; n =
                // 80 gives UNITY. Each branch covers about a third of the 0 to 100 range.
                if (!PlayerPrefs.HasKey("MainAd"))
                {
                    float n = Random.Range(0f, 100f);
                    if (n < 33.3)
                    {
                        PlayerPrefs.SetString("MainAd", AD_SOURCE.ADMOB.ToString());
                    }
                    else if (n < 33.3 * 2)
                    {
                        PlayerPrefs.SetString("MainAd", AD_SOURCE.FB.ToString());
                    }
                    else
                    {
                        PlayerPrefs.SetString("MainAd", AD_SOURCE.UNITY.ToString());
                    }
                }

                var main = PlayerPrefs.GetString("MainAd");

                // Any stored text other than the ADMOB or FB names, including a value written
                // elsewhere, falls through to UNITY.
                if (main.Equals(AD_SOURCE.ADMOB.ToString()))
                {
                    return AD_SOURCE.ADMOB;
                }
                else if (main.Equals(AD_SOURCE.FB.ToString()))
                {
                    return AD_SOURCE.FB;
                }
                else
                {
                    return AD_SOURCE.UNITY;
                }

            }
        }

        public static void SetRequest(AdsRequestType requestType, IBannerRequester _bannerRequester, IInterstitialRequester _interstitialRequester, IRewardRequester _rewardRequester)
        {
            if (requestType == AdsRequestType.RANDOM)
            {
                // RandomProvider is read up to three times here, and the stored key keeps the
                // answers consistent. ADMOB maps to AdMob then Facebook, FB maps to Facebook then
                // AdMob, and UNITY maps to UNITY_FACEBOOK.
                if (RandomProvider == AD_SOURCE.ADMOB) requestType = AdsRequestType.ADMOB_FACEBOOK;
                else if (RandomProvider == AD_SOURCE.FB) requestType = AdsRequestType.FACEBOOK_ADMOB;
                else requestType = AdsRequestType.UNITY_FACEBOOK;

                Debug.Log("Ad random provider: " + RandomProvider.ToString());
            }

            // The facade has no Unity controller: UNITY_FACEBOOK keeps its Facebook fallback, and
            // the other Unity-based types leave the requesters without sequences.
            if (requestType == AdsRequestType.ADMOB)
            {
                _bannerRequester.SetSequences(new[] { Ads.AdMob });
                _interstitialRequester.SetSequences(new[] { Ads.AdMob });
                _rewardRequester.SetSequences(new[] { Ads.AdMob });
            }
            else if (requestType == AdsRequestType.FACEBOOK)
            {
                _bannerRequester.SetSequences(new[] { Ads.Facebook });
                _interstitialRequester.SetSequences(new[] { Ads.Facebook });
                _rewardRequester.SetSequences(new[] { Ads.Facebook });
            }
            else if (requestType == AdsRequestType.UNITY)
            {

            }
            else if (requestType == AdsRequestType.ADMOB_FACEBOOK)
            {
                // Each requester tries the first entry first and the second only after it fails,
                // so this order sets the primary network.
                _bannerRequester.SetSequences(new[] { Ads.AdMob, Ads.Facebook });
                _interstitialRequester.SetSequences(new[] { Ads.AdMob, Ads.Facebook });
                _rewardRequester.SetSequences(new[] { Ads.AdMob, Ads.Facebook });
            }
            else if (requestType == AdsRequestType.ADMOB_UNITY)
            {

            }
            else if (requestType == AdsRequestType.FACEBOOK_ADMOB)
            {
                _bannerRequester.SetSequences(new[] { Ads.Facebook, Ads.AdMob });
                _interstitialRequester.SetSequences(new[] { Ads.Facebook, Ads.AdMob });
                _rewardRequester.SetSequences(new[] { Ads.Facebook, Ads.AdMob });
            }
            else if (requestType == AdsRequestType.FACEBOOK_UNITY)
            {

            }
            else if (requestType == AdsRequestType.UNITY_FACEBOOK)
            {
                _bannerRequester.SetSequences(new[] { Ads.Facebook });
                _interstitialRequester.SetSequences(new[] { Ads.Facebook });
                _rewardRequester.SetSequences(new[] { Ads.Facebook });
            }
            else if (requestType == AdsRequestType.UNITY_ADMOB)
            {

            }
        }

    }
}
