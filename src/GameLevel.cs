/*
 * Controls one level's platform: it records the platform's start pose, can give it a jumping
 * GroundBehaviour, and resets it along with the level's trains. AnimatePlatform resets the
 * platform and then runs a coroutine that tints every platform material toward yellow over 0.8 s
 * before spawning a ragdoll copy and a screen flash. FlyThePlatformAway swaps the original
 * platform for the flying one and carries the parking places along, and GetEmptyTrack picks a free
 * rail track.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;

public class GameLevel : MonoBehaviour {

	[Header("Settings")]

	[Space(10)]

	public Vector3 platformStart;

	public bool movablePlatform;
	public float platformJumpHeight;
	public float platformJumpTime;

	public Ease jumpEaseType;

	private static float FlashAnimTime = .8f;

	[HideInInspector]
	public List<GameObject> carQueue;

	[Header("References")]

	[Space(10)]
	public GameObject activeElements;
	public GameObject streetLight;

	public Transform carStartPos;
	public Transform middlePos;
	public Transform cameraPos;

	[HideInInspector]
	public int levelIndex;

	public RailTrack[] tracks;

	public Light spotlight;

	public GameObject flyingPlatform;
	public GameObject flyingPlatformRoot;

	public GameObject parkingPlaces;
	public GameObject originalPlatform;

	public TracksMovement[] trains;
	public Transform[] carStartQueuePositions;

	public Transform[] carsBackQueue;

	public GameObject[] parkingSpaces;

	public Animator barricadeAnimator;

	public GameObject platform;

	public GameObject singleTrack;
	public GameObject doubleTrack;
	public GameObject tripleTrack;

	public Transform nextLevelPos;

	public RailTrack middleTrack;

	public RailTrack outerSecondTrack;
	public RailTrack tripleInnerTrack;

	public RailTrack endPath;

	public MeshFilter platfromMeshFilter;
	public Mesh platformNoExitMesh;

	public MeshFilter streetmMeshFilter;
	public Mesh streetNoExitMesh;

	public void FlyThePlatformAway() {
		// The parking places are moved under the flying root before the swap so they follow the
		// flying platform.
		parkingPlaces.transform.parent = flyingPlatformRoot.transform;

		originalPlatform.gameObject.SetActive(false);
		flyingPlatform.gameObject.SetActive(true);
	}

	public void AddPlatform() {
		if (movablePlatform) {
			if (platform.GetComponent<GroundBehaviour>() == null) {
				platform.AddComponent<GroundBehaviour>();
			}

			if (platform.GetComponent<MeshCollider>() == null) {
				platform.AddComponent<MeshCollider>();
			}

			// Unity only lets a mesh collider act as a trigger when it is convex, so both flags
			// are set on every call.
			platform.GetComponent<MeshCollider>().convex = true;
			platform.GetComponent<MeshCollider>().isTrigger = true;

			platform.GetComponent<GroundBehaviour>().SetPlatformInMotion(platformJumpHeight, platformJumpTime, jumpEaseType);
		}
	}

	private void OnEnable()
	{
		platformStart = platform.transform.position;
		
		platformStart.y = -5.47f;

		flyingPlatform.gameObject.SetActive(false);

		// The flash coroutine reads these renderers, so it depends on OnEnable having run first.
		renderers = platform.GetComponents<Renderer>();
	}

	/// <summary>
	/// Returns the first index whose track is neither taken nor headed to, or -1 when every track
	/// is busy.
	/// </summary>
	public int GetEmptyTrack() {
		for (int i = 0; i < tracks.Length; i++) {
			if (!tracks[i].isTaken && !tracks[i].isHeadedTo) {
				return i;
			}
		}

		return -1;
	}

	IEnumerator platformAnimRoutine;
	Renderer[] renderers;
	List<Color> originalColors;

	IEnumerator AnimPlatformCoroutine() {

		// Colors are stored in the same renderer and material order used below; the two loops must
		// stay in step. They are taken on the first flash only, so a later flash starts from them.
		if (originalColors == null) {
			originalColors = new List<Color>();
			foreach (var renderer in renderers) {
				foreach (var material in renderer.materials) {
					originalColors.Add(material.color);
				}
			}
		}

		float flashAnimTime = FlashAnimTime;

		int materialIndex = 0;

		while (true) {
			if (flashAnimTime <= 0) {
				// Once the tint completes, the ragdoll is spawned at the platform's pose and the
				// coroutine ends after the 2.5 s wait, leaving the materials tinted.
				GameObject ragdoll = Instantiate(GameManager.Instance.platformRagDoll, platform.transform.position, platform.transform.rotation, GameManager.Instance.ragdollParent);
				GameManager.Instance.FlashFadeIn(Color.yellow, 2f, 1f);
				yield return new WaitForSeconds(2.5f);


				break;
			} else {
				materialIndex = 0;
				flashAnimTime -= Time.deltaTime;
				// Progress runs from 1 down to 0, so the tint weight 1 - progress grows; e.g. 0.4
				// s into the 0.8 s flash, the colors sit halfway to yellow.
				float progress = flashAnimTime / FlashAnimTime;

				foreach (var renderer in renderers) {
					foreach (var material in renderer.materials) {
						material.color = Color.Lerp(originalColors[materialIndex], new Color(0.91f, 0.91f, 0.1f, 1), 1 - progress);
						materialIndex++;
					}
				}
				
				yield return null;
			}
		}
	}

	public void ResetPlatform() {
		flyingPlatform.gameObject.SetActive(false);
		originalPlatform.gameObject.SetActive(true);

		if (movablePlatform) {
			platform.GetComponent<GroundBehaviour>().ResetGround();
		}
		
		platform.transform.DOKill();
		platform.transform.position = platformStart;

		foreach (var train in trains) {
			// Rewinding each train's curve time and rail position restarts it from the first
			// segment.
			train.speedCurveTime = 0f;
			train.currentRailSegmentRatio = 0f;
			train.currentRailSegmentIndex = 0;
		}

		AddPlatform();
	}

	public void AnimatePlatform() {
		ResetPlatform();

		// Stopping the previous flash keeps two coroutines from writing to the same materials.
		if (platformAnimRoutine != null) {
			StopCoroutine(platformAnimRoutine);
		}

		platformAnimRoutine = AnimPlatformCoroutine();
		
		StartCoroutine(platformAnimRoutine);
	}

}
