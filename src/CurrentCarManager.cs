/*
 * Keeps the player's selected car and coin balance and saves both to PlayerPrefs. Setting carIndex
 * or points clamps the value, saves it and refreshes the scene: a car change rebuilds the current
 * platform's queued cars from the new prefab and swaps the preview sprite. Start loads the saved
 * state and each car's bought flag, and Update shows the new-car markers whenever an unbought,
 * positively priced car is affordable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CurrentCarManager : MonoBehaviour {
	private static CurrentCarManager instance;
	private bool destroyed;

	/// <summary>
	/// Lazily finds the scene instance on first use and caches it unless its destroyed flag is set;
	/// returns null when none is found.
	/// </summary>
	public static CurrentCarManager Instance {
		get {
			if (instance == null) {
				CurrentCarManager sceneInstance = FindObjectOfType<CurrentCarManager>();
				if (sceneInstance != null && !sceneInstance.destroyed) {
					instance = sceneInstance;
				}
			}

			return instance;
		}
		private set {
			instance = value;
		}
	}

	[Header("References")]

	[Space(10)]

	public List<CarDefinition> avaialableCars = new List<CarDefinition>();

	public Text inGameCoinsDisplay;
	public Text shopCoinsDisplay;

	public Image newCarOne;
	public Image newCarTwo;

	public Image previewCar;

	public static readonly int StartingMoney = 1000;

	private int _carIndex;

	public int carIndex {
		get {
			return _carIndex;
		}
		// The clamp to 0..Count-1 runs after the equality check, so an out-of-range value still
		// triggers a save and a rebuild; e.g. 7 with 3 cars stores 2.
		set {
			if (_carIndex != value) {
				_carIndex = value;
			
				if (_carIndex < 0) {
					_carIndex = 0;
				}

				if (_carIndex >= avaialableCars.Count) {
					_carIndex = avaialableCars.Count - 1;
				}

				PlayerPrefs.SetInt("Car", _carIndex);

				ChangeCar();
			}
		}
	}

	private int _points;

	public int points {
		get {
			return _points;
		}
		set {
			if (_points != value) {
				_points = value;

				if (_points < 0) {
					_points = 0;
				}

				UpdateMoney();

				PlayerPrefs.SetInt("Money", _points);
			}
		}
	}

	public bool isNewCarAvailable() {
		for (int i = 0; i < avaialableCars.Count; i++) {
			if (!avaialableCars[i].wasBought && avaialableCars[i].cost > 0 && avaialableCars[i].cost <= _points) {
				return true;
			}
		}

		return false;
	}

	private void UpdateMoney() {
		inGameCoinsDisplay.text = _points.ToString();
		shopCoinsDisplay.text = _points.ToString();
	}

	public CarDefinition GetCurrentCarDefinition() {
		return avaialableCars[_carIndex];
	}

	public GameObject GetCurrentCarPrefab() {
		return avaialableCars[_carIndex].prefab;
	}

	private void ChangeCar() {
		List<GameObject> newCarQueue = new List<GameObject>();

		// Each new car is spawned at an old car's pose before the old cars are destroyed, since
		// the replacements read those transforms.
		foreach (GameObject g in GameManager.Instance.GetCurrentPlatform().carQueue) {
			GameObject newCar = Instantiate(GetCurrentCarPrefab(), g.transform.position, g.transform.rotation, GameManager.Instance.carQueueParent);
			
			newCarQueue.Add(newCar);
		}

		foreach (GameObject g in GameManager.Instance.GetCurrentPlatform().carQueue) {
			Destroy(g);
		}

		previewCar.sprite = GetCurrentCarDefinition().sprite;

		GameManager.Instance.GetCurrentPlatform().carQueue = newCarQueue;
	}

	private void Start()
	{
		carIndex = PlayerPrefs.GetInt("Car", 0);
		points = PlayerPrefs.GetInt("Money", StartingMoney);

		// Index 0 is not loaded from PlayerPrefs, so its wasBought keeps the value in its
		// definition.
		for (int i = 1; i < avaialableCars.Count; i++) {
			int saved = PlayerPrefs.GetInt("Car"+i, 0);

			avaialableCars[i].wasBought = saved > 0;
		}

		// This call is needed because the points setter skips UpdateMoney when the loaded balance
		// equals the current 0.
		UpdateMoney();
	}

	public void ResetBoughtCars() {
		for (int i = 1; i < avaialableCars.Count; i++) {
			SetCarBought(i, false);
		}
	}

	public bool TryConfirmPurchase(int amount) {

		// E.g. with 1000 points and an amount of 300, points become 700 and true is returned; with
		// 1200, nothing changes and false is returned.
		if (points >= amount) {
			points -= amount;
			return true;
		} else {
			return false;
		}
	}

	public void SetCarBought(int index, bool bought) {
		avaialableCars[index].wasBought = bought;
		PlayerPrefs.SetInt("Car"+index, bought == false ? 0 : 1);
	}

	private void Update()
	{
		bool hasNew = isNewCarAvailable();
		newCarOne.gameObject.SetActive(hasNew);
		newCarTwo.gameObject.SetActive(hasNew);
	}
}
