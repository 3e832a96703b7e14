/*
 * Bobs the object on a sine wave each physics step. Every frame it links to the current platform
 * and times position changes.
 */
using UnityEngine;

public class Chopper : MonoBehaviour {

	[Header("Settings")][Space(10)]
	[SerializeField]
	private float damage;

	[SerializeField]
	private float verticalSpeed = 1;
	[SerializeField]
	private float amplitude = 1;

	[SerializeField]
	private float changePosEvery = 1f;

	[HideInInspector]
	public Transform centerOfPlatform;

	Vector3 initialPos;
	Vector3 tempPos;
	float lastTimeChangePos;


	void OnEnable()
	{
		initialPos = transform.position;
		tempPos = initialPos;
		lastTimeChangePos = Time.time;
	}

	void FixedUpdate()
	{
		// Y is set absolutely and swings between minus and plus amplitude, while x and z stay
		// where OnEnable left them.
		tempPos.y = Mathf.Sin(Time.realtimeSinceStartup * verticalSpeed) * amplitude;
		transform.position = tempPos;
	}

	void NewPosition()
	{
		lastTimeChangePos = Time.time;

		Debug.Log("New pos");
	}


	void Update()
	{
		if (centerOfPlatform == null)
		{
			Debug.Log("Hooking up...");
			centerOfPlatform = GameManager.Instance.GetCurrentPlatform().GetComponent<GameLevel>().middlePos;
		}

		if (Time.time > lastTimeChangePos + changePosEvery)
			NewPosition();
	}


}
