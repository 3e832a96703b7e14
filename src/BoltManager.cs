/*
 * Counts collected bolts from zero to three, saves the count in PlayerPrefs under "Bolt", and
 * drives the slot indicators and progress bar from it. Every write to numOfBolts clamps the value,
 * saves it and calls ReportProgress. The fill tween in ReportProgress ends by playing the pickup
 * sound or, at three, starting the boost coroutine, which swaps the car index for 6.5 seconds.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;


/// <summary>
/// Takes a Type and keeps nothing from it.
/// </summary>
public sealed class MonoPInvokeCallbackAttribute : System.Attribute
{
    public MonoPInvokeCallbackAttribute(Type type) { }
}


public class BoltManager : MonoBehaviour {

	private static BoltManager instance;

	public static BoltManager Instance
	{
		get
		{
			// Finds a scene instance on first access and skips one flagged destroyed. It returns
			// null if none is found.
			if (instance == null)
			{
				var sceneInstance = FindObjectOfType<BoltManager>();
				if (sceneInstance != null && !sceneInstance.destroyed)
				{
					instance = sceneInstance;
				}
			}

			return instance;
		}
		private set { instance = value; }
	}

	bool destroyed = false;


	[Header("Settings")]
	[SerializeField][Space(10)]
	private Color activeBoltBgColor;
	[SerializeField]
	private Color inactiveBoltBgColor;

	[Header("References")]
	[SerializeField][Space(10)]
	public GameObject trainCartRagdoll;
	public GameObject hardTrainCartRagdoll;
	[SerializeField]
	public GameObject trainLocomotiveRagdoll;

    [SerializeField]
    private CanvasGroup mainCanvasGroup;
    [SerializeField]
	private GameObject boltIndicatorParent;
	[SerializeField]
	private Image mainBoltProgressBar;
	[SerializeField]
	private Image boltSlot1Bg;
	[SerializeField]
	private Image boltSlot2Bg;
	[SerializeField]
	private Image boltSlot3Bg;

	[SerializeField]
	private Image boltSlot1Inner;
	[SerializeField]
	private Image boltSlot2Inner;
	[SerializeField]
	private Image boltSlot3Inner;
	[SerializeField]
	private AudioClip newBoltSound;
	[SerializeField]
	private AudioClip boltFinishSound;
	[SerializeField]
	private Image boltTimerProgress;
	[SerializeField]
	private Image boltFlashOverlay;

	IEnumerator boltRoutine;
	int _oldCar;



	/// <summary>
	/// The old car index is stored before the swap and written back after the timer, so the swap
	/// lasts for the whole run; a boost cut short by a new one gives the car back first.
	/// </summary>
	IEnumerator BoltingRouine()
	{

		GetComponent<AudioSource>().clip = boltFinishSound;
		GetComponent<AudioSource>().Play();

		GameManager.Instance.FlashFadeIn(Color.yellow, 2f, 1f);
		boltFlashOverlay.gameObject.SetActive(true);

		// temporary change car :)
		_oldCar = CurrentCarManager.Instance.carIndex;
		CurrentCarManager.Instance.carIndex = 8;

		float _flashAnimTime = 6.5f;

		// Going through the setter saves zero and hides the indicators, so pickups made during the
		// boost count toward the next one.
		numOfBolts = 0;

		boltTimerProgress.gameObject.transform.parent.gameObject.SetActive(true);

		while (_flashAnimTime > 0)
		{

			_flashAnimTime -= Time.deltaTime;


			// This is the fraction left of 6.5 seconds; after 3.25 seconds the timer bar shows
			// 0.5.
			boltTimerProgress.fillAmount = _flashAnimTime / 6.5f;

			yield return null;
		}

		yield return new WaitForSeconds(0.2f);

		boltTimerProgress.gameObject.transform.parent.gameObject.SetActive(false);

		boltFlashOverlay.gameObject.SetActive(false);

		GameManager.Instance.FlashFadeIn(Color.yellow, 2f, 1f);

		CurrentCarManager.Instance.carIndex = _oldCar;
		boltRoutine = null;

	}


	private int _numOfBolts;
	public int numOfBolts
	{
		get { return _numOfBolts; }
		set
		{
			// Zero always passes, so the UI refreshes even when the count is already zero. The
			// clamp runs after this check, so writing 4 while at 3 reports 3 again.
			if (value != _numOfBolts || value == 0)
			{
				_numOfBolts = value;

				if (_numOfBolts < 0)
					_numOfBolts = 0;

				if (_numOfBolts > 3)
					_numOfBolts = 3;

				if (_numOfBolts == 0)
					ReportProgress(0, true);
				else
					ReportProgress(_numOfBolts);

				PlayerPrefs.SetInt("Bolt", _numOfBolts);
			}
		}
	}

	void Awake()
	{
		// A saved count of 3 reaches ReportProgress(3), which starts the boost once the fill tween
		// ends.
		numOfBolts = PlayerPrefs.GetInt("Bolt", 0);


	}

	void Start()
	{
		boltTimerProgress.gameObject.transform.parent.gameObject.SetActive(false);
		boltFlashOverlay.gameObject.SetActive(false);
	}


	void AcivateBolt()
	{
		// Stopping the old coroutine first keeps only one boost running; it gives the old car back
		// so the new boost stores that one.
		if (boltRoutine != null)
		{
			StopCoroutine(boltRoutine);
			CurrentCarManager.Instance.carIndex = _oldCar;
		}

		boltRoutine = BoltingRouine();
		StartCoroutine(boltRoutine);
	}
		

    public void ReportProgress(int boltNum, bool firstShow = false)
	{
		// A count of 1 gives 0, 2 gives 0.5 and 3 gives 1.
		float _mainProgressBarFill = 0;
		if (boltNum == 2)
			_mainProgressBarFill = 0.5f;
		if (boltNum == 3)
			_mainProgressBarFill = 1;

		boltSlot1Inner.gameObject.SetActive(false);
		boltSlot2Inner.gameObject.SetActive(false);
		boltSlot3Inner.gameObject.SetActive(false);


		boltSlot1Bg.color = (boltNum >= 1) ? activeBoltBgColor : inactiveBoltBgColor;
		boltSlot2Bg.color = (boltNum >= 2) ? activeBoltBgColor : inactiveBoltBgColor;
		boltSlot3Bg.color = (boltNum >= 3) ? activeBoltBgColor : inactiveBoltBgColor;


		Transform transformToShakeScale = null;
		if (boltNum == 1)
			transformToShakeScale = boltSlot1Bg.gameObject.transform;
		if (boltNum == 2)
			transformToShakeScale = boltSlot2Bg.gameObject.transform;
		if (boltNum == 3)
			transformToShakeScale = boltSlot3Bg.gameObject.transform;
		
		// A count of one or less snaps in 0.01 seconds, and higher counts animate over half a
		// second before the feedback callback runs.
		mainBoltProgressBar.DOFillAmount(_mainProgressBarFill, (boltNum <= 1) ? .01f : .5f)
			.SetEase(Ease.InOutSine)
				.onComplete = () =>
				{
					if (transformToShakeScale != null)
					{
						transformToShakeScale.DOKill();
						transformToShakeScale.localScale = Vector3.one;
						transformToShakeScale.DOShakeScale(.2f, 1f, 10, 90, true)
							.SetEase(Ease.OutBack);

					}

					if (boltNum < 3 && boltNum > 0)
					{
						GetComponent<AudioSource>().clip = newBoltSound;
						GetComponent<AudioSource>().Play();
					}
					if (boltNum >= 3)
						AcivateBolt();
				};

		// The indicators show only for a count above zero that is not a first show.
		if (firstShow || boltNum == 0)
		{
			boltIndicatorParent.SetActive(false);
		}
		else
		{
			boltIndicatorParent.SetActive(true);
		}


	}


}
