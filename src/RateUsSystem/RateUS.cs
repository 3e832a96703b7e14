/*
 * Decides when the rating popup appears and what happens to the chosen rating. The popup is
 * created lazily from the RateUSPopup resource, kept across scene loads and wired to RateBtnClick.
 * Rated persists in PlayerPrefs, while the counter and the shown-once flag live in static memory
 * and start over on each app run.
 */
using UnityEngine;

namespace RateUsSystem
{
    public class RateUS
    {
        public static int StarsToRate = 5;
        public static int CountToShow = 2;
        public static bool ResetCounter = false;
        public static bool ShowOnce = true;
        public static bool PauseGame = true;

        private static RateUIController _rateUiController;
        private static int _count = 0;
        private static bool _showedOnce = false;

        public static bool Showed
        {
            get
            {
                // Once the player has rated, the popup counts as shown without checking the
                // controller.
                if (Rated)
                {
                    return true;
                }

                if (_rateUiController == null)
                {
                    return false;
                }

                return _rateUiController.RateShowed;
            }
        }

        public static bool Rated
        {
            get
            {
                return PlayerPrefs.HasKey("Rated");
            }
            set
            {
                // Assigning false does nothing; ResetRated is the only way to clear the key.
                if (value == true)
                {
                    PlayerPrefs.SetInt("Rated", 1);
                }
            }
        }

        public static void ResetRated()
        {
            PlayerPrefs.DeleteKey("Rated");
        }

        private static void CreateUI()
        {
            if (_rateUiController == null)
            {
                var rateUIPrefab = Resources.Load<GameObject>("RateUSPopup");
                var rateUIGO = GameObject.Instantiate(rateUIPrefab);
                _rateUiController = rateUIGO.GetComponent<RateUIController>();

                GameObject.DontDestroyOnLoad(_rateUiController.gameObject);
                _rateUiController.OnRateBtnClick += RateBtnClick;
            }
        }

        /// <summary>
        /// This counts only on Android. With CountToShow at 2, the second call shows the popup;
        /// with ResetCounter false the count keeps growing, so every later call qualifies too
        /// unless ShowOnce has set _showedOnce.
        /// </summary>
        public static void NextCountToRate()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                _count++;
                if (_count >= CountToShow && !Rated && !_showedOnce)
                {
                    CreateUI();
                    _rateUiController.Show();
                    if (ResetCounter == true)
                    {
                        _count = 0;
                    }

                    if (ShowOnce == true)
                    {
                        _showedOnce = true;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike NextCountToRate, this ignores both the counter and the platform.
        /// </summary>
        public static void ShowRatePopup()
        {
            if (!Rated && !_showedOnce)
            {
                CreateUI();
                _rateUiController.Show();
                if (ShowOnce == true)
                {
                    _showedOnce = true;
                }
            }
        }

        private static void RateBtnClick(int starsCount)
        {
            // Hide runs its coroutine up to the first wait, and then the object is destroyed; the
            // static field then compares equal to null, so the next CreateUI instantiates a fresh
            // popup.
            if (starsCount >= StarsToRate)
            {
                _rateUiController.Hide();
                GameObject.Destroy(_rateUiController.gameObject);
                Application.OpenURL(GetMarketURL());
                Rated = true;
                RateUsLogger.LogEvent("RATE_5_STARS");
            }
            else
            {
                // Lower ratings keep the popup and leave Rated unset, so the popup can be shown
                // again while _showedOnce is false.
                _rateUiController.ShowThanks();
                RateUsLogger.LogEvent("RATE_" + starsCount + "_STARS");
            }
        }

        public static string GetMarketURL()
        {
            var result = "";
            // On Android this opens the Play Store page for this app's package identifier; other
            // platforms get a fixed store address.
            if (Application.platform == RuntimePlatform.Android)
            {
                result = "market://details?id=" + Application.identifier;
            }
            else
            {
                result = "https://itunes.apple.com/app/idapple app id";
            }

            return result;
        }
    }
}
