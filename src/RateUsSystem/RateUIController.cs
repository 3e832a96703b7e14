/*
 * Runs the rating popup. Show resets it to five unfilled stars with a hidden close button, star
 * clicks set the count shown on the rate button, and the rate button reports that count through
 * OnRateBtnClick. The listener either hides the popup or calls ShowThanks, which swaps in the
 * thanks text and then hides after ThanksDelay. Every hide path ends in PlayHideAnimationCorutine,
 * which sets RateShowed only after the popup is deactivated.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace RateUsSystem
{
    public class RateUIController : MonoBehaviour
    {
        public GameObject Popup;
        public GameObject RateDescription;
        public GameObject ThanksDescription;
        public float ThanksDelay = 1f;

        public Button Rate;
        public Button Close;
        public Image[] Stars;
        public Sprite FillStar;
        public Sprite NoFillStar;

        private Text _rateButtonText;
        private int _starsCount;
        private Animator _popupAnimation;

        public event Action<int> OnRateBtnClick;
        public bool RateShowed = false;

        private void Awake()
        {
            _popupAnimation = Popup.GetComponent<Animator>();
            _rateButtonText = Rate.GetComponentInChildren<Text>();

            Rate.onClick.AddListener(RateBtn);
            Close.onClick.AddListener(Hide);
        }

        public void Show()
        {
            RateShowed = false;
            // The count starts at 5 even though every star is drawn unfilled, so pressing rate
            // without choosing a star reports five stars.
            _starsCount = 5;
            EnableStars(true);
            Close.gameObject.SetActive(false);

            ThanksDescription.SetActive(false);
            RateDescription.SetActive(true);
            Rate.gameObject.SetActive(true);

            UnFillAllStars();

            _rateButtonText.text = "GIVE US " + 5.ToString() + " STARS";

            gameObject.SetActive(true);
            RateDescription.SetActive(true);
            ThanksDescription.SetActive(false);

            _popupAnimation.SetTrigger("Show");
            StartCoroutine(ShowCloseBtn());

            // This TimeScaler call is paired with the one in PlayHideAnimationCorutine, and both
            // are gated by the same PauseGame flag.
            if (RateUS.PauseGame)
            {
                CrossSceneSingelton<TimeScaler>.Instance.Scale(0, 2);
            }
        }

        private void EnableStars(bool enable)
        {
            foreach (var star in Stars)
            {
                star.gameObject.SetActive(enable);
            }
        }

        public void Hide()
        {
            // Stopping coroutines first keeps a pending close-button reveal or thanks countdown
            // from acting on the popup after it starts hiding.
            StopAllCoroutines();
            StartCoroutine(PlayHideAnimationCorutine());
        }

        private IEnumerator ShowCloseBtn()
        {
            // Real-time waits keep running whatever Time.timeScale is.
            yield return new WaitForSecondsRealtime(1.5f);
            Close.gameObject.SetActive(true);
        }

        /// <summary>
        /// number is a zero-based star index: StarClicked(2) fills stars 0 to 2 and sets the count
        /// to 3, so number must be less than Stars.Length.
        /// </summary>
        public void StarClicked(int number)
        {
            UnFillAllStars();
            for (int i = 0; i <= number; i++)
            {
                Stars[i].sprite = FillStar;
            }

            _starsCount = number + 1;
            _rateButtonText.text = "GIVE US " + _starsCount + " STARS";
        }

        private void UnFillAllStars()
        {
            for (int i = 0; i < Stars.Length; i++)
            {
                Stars[i].sprite = NoFillStar;
            }
        }

        private void RateBtn()
        {
            // Hiding the button blocks a second submission of the same rating.
            Rate.gameObject.SetActive(false);

            if (OnRateBtnClick != null)
            {
                OnRateBtnClick(_starsCount);
            }
        }

        public void ShowThanks()
        {
            StartCoroutine(ShowThanksCoroutine());
        }

        private IEnumerator ShowThanksCoroutine()
        {
            EnableStars(false);
            RateDescription.SetActive(false);
            ThanksDescription.SetActive(true);

            yield return new WaitForSecondsRealtime(ThanksDelay);

            StartCoroutine(PlayHideAnimationCorutine());
        }

        private IEnumerator PlayHideAnimationCorutine()
        {
            if (RateUS.PauseGame)
            {
                CrossSceneSingelton<TimeScaler>.Instance.Scale(1, 2);
            }

            _popupAnimation.SetTrigger("Hide");
            yield return new WaitForSecondsRealtime(0.25f);
            gameObject.SetActive(false);

            RateShowed = true;
        }
    }
}
