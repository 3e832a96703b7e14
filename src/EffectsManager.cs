/*
 * Spawns short-lived UI effects on the main canvas for world-space events: a flying coin, a rising
 * text message and a fading arrow. Each method turns a world position into a screen point through
 * Camera.main, then into canvas-local coordinates through uiCamera, and animates the result with
 * DOTween. A coin adds its value to CurrentCarManager's points only when its flight ends, and then
 * it shakes the coin counter.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class EffectsManager : MonoBehaviour {
	private static EffectsManager instance;
	private bool destroyed;

	public static EffectsManager Instance {
		get {
			if (instance == null) {
				EffectsManager sceneInstance = FindObjectOfType<EffectsManager>();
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
	[SerializeField]
	[Space(10)]

	private GameObject textMessagePrefab;

	[SerializeField]
	private Camera uiCamera;

	[SerializeField]
	private RectTransform mainCanvas;

	[SerializeField]
	public GameObject arrowImage;

	[SerializeField]
	private RectTransform coinFinalPos;

	[SerializeField]
	private GameObject coinPrefab;

	public void ShakeCoin() {
		// Resetting the scale and killing running tweens keeps overlapping shakes from compounding
		// the counter's size.
		coinFinalPos.transform.localScale = Vector3.one;
		coinFinalPos.transform.DOKill();
		coinFinalPos.transform.DOShakeScale(0.3f, 0.5f, 10, 90, true);
	}

	public void CreateCoin(Vector3 worldPos, int value) {
		Vector2 localPos = Vector2.zero;
        Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(Camera.main, worldPos);
        RectTransformUtility.ScreenPointToLocalPointInRectangle(mainCanvas, screenPos, uiCamera, out localPos);

		GameObject coin = Instantiate(coinPrefab.gameObject, Vector3.zero, Quaternion.identity, mainCanvas.transform);
		coin.GetComponentInChildren<Text>().text = "+ " + value;
		coin.GetComponent<RectTransform>().localPosition = localPos;

		// Points are added on arrival, 1.2 s after the coin is created, so the displayed balance
		// lags the collected coin.
		coin.transform.DOMove(coinFinalPos.transform.position, 1.2f).SetEase(Ease.InSine).onComplete = delegate() {
			Destroy(coin.gameObject, 0.01f);
			CurrentCarManager.Instance.points += value;
			ShakeCoin();
		};
	}

	public void PointArrowAtPoint(Vector3 worldPos, Vector2 offset) {
		Vector2 localPos = Vector2.zero;

		// Killing any running fade and restoring full opacity makes a repeated call restart the
		// 2.7 s fade instead of competing with it.
		arrowImage.GetComponent<CanvasGroup>().DOKill();
		arrowImage.GetComponent<CanvasGroup>().alpha = 1;

		Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(Camera.main, worldPos);
        RectTransformUtility.ScreenPointToLocalPointInRectangle(mainCanvas, screenPos, uiCamera, out localPos);
		arrowImage.GetComponent<RectTransform>().localPosition = localPos + offset;

		arrowImage.GetComponent<CanvasGroup>().DOFade(0, 2.7f).SetEase(Ease.InOutCubic);
	}

	public void DisplayTextEffect(string text, Vector3 worldPos, Color color) {
		Vector2 localPos = Vector2.zero;

        Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(Camera.main, worldPos);
        RectTransformUtility.ScreenPointToLocalPointInRectangle(mainCanvas, screenPos, uiCamera, out localPos);

		GameObject textMessage = Instantiate(textMessagePrefab.gameObject, Vector3.zero, Quaternion.identity, mainCanvas.transform);
		textMessage.GetComponent<RectTransform>().localPosition = localPos;
		textMessage.GetComponentInChildren<Text>().text = text;

		// The text rises 220 canvas units over 2 s and is destroyed 0.1 s after that; the 1.6 s
		// fade below makes it invisible before the move ends.
		textMessage.transform.DOLocalMoveY(localPos.y + 220, 2f).SetEase(Ease.OutQuart).onComplete = delegate() {
			Destroy(textMessage.gameObject, 0.1f);
		};

		textMessage.transform.DOPunchScale(new Vector3(0.15f, 0.15f, 0.15f), 0.4f, 10, 1);

		textMessage.GetComponent<CanvasGroup>().DOFade(0, 1.6f).SetEase(Ease.InOutCubic);
	}
}
