/*
 * A scene singleton that draws level progress as three bolt slots plus a main bar. ReportProgress
 * takes the current bolt index and its progress. Slots before that index are shown full, the
 * current one animates to the progress value, and later ones are hidden and empty. Background
 * colors mark reached slots, and the main bar tweens to a value chosen by the bolt index.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LevelInfoManager : MonoBehaviour {
  static LevelInfoManager instance;

  bool destroyed;

  /// <summary>
  /// The first read looks the object up in the scene and caches it unless it is flagged destroyed;
  /// it returns null when none is found.
  /// </summary>
  public static LevelInfoManager Instance {
    get {
      if (instance == null) {
        var sceneInstance = FindObjectOfType<LevelInfoManager>();
        if (sceneInstance != null && !sceneInstance.destroyed)
          instance = sceneInstance;
      }

      return instance;
    }
    private set => instance = value;
  }

  [Header("Settings")]
  [Space(10)]
  [SerializeField]
  private Color activeBoltBgColor;
  [SerializeField]
  private Color inactiveBoltBgColor;
  [Header("References")]
  [Space(10)]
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

  public void ReportProgress(int boltNum, float innerLevelProgress) {
    // Only bolt 1 (half) and bolt 2 (full) move the main bar; any other value, including 0 and 3,
    // sends it to 0.
    var newMainBolt = 0f;

    if (boltNum == 1) {
      newMainBolt = 0.5f;
    }

    if (boltNum == 2) {
      newMainBolt = 1;
    }

    // A negative boltNum hides all three inner images.
    boltSlot1Inner.gameObject.SetActive(boltNum >= 0);
    boltSlot2Inner.gameObject.SetActive(boltNum >= 1);
    boltSlot3Inner.gameObject.SetActive(boltNum >= 2);

    // Worked example: boltNum 1 with progress 0.4 sets slot 1 full, tweens slot 2 to 0.4 over
    // 0.5s, empties slot 3 and moves the main bar to 0.5.
    if (boltNum == 0) {
      boltSlot1Inner.DOFillAmount(innerLevelProgress, 0.5f);
      boltSlot2Inner.fillAmount = 0f;
      boltSlot3Inner.fillAmount = 0f;
    }

    if (boltNum == 1) {
      boltSlot1Inner.fillAmount = 1f;
      boltSlot2Inner.DOFillAmount(innerLevelProgress, 0.5f);
      boltSlot3Inner.fillAmount = 0f;
    }

    if (boltNum == 2) {
      boltSlot1Inner.fillAmount = 1f;
      boltSlot2Inner.fillAmount = 1f;
      boltSlot3Inner.DOFillAmount(innerLevelProgress, 0.5f);
    }

    // Slots up to and including boltNum get the active background color.
    boltSlot1Bg.color = boltNum < 0 ? inactiveBoltBgColor : activeBoltBgColor;
    boltSlot2Bg.color = boltNum < 1 ? inactiveBoltBgColor : activeBoltBgColor;
    boltSlot3Bg.color = boltNum < 2 ? inactiveBoltBgColor : activeBoltBgColor;

    Transform transformToShakeScale = null;

    if (boltNum == 1) {
      transformToShakeScale = boltSlot1Bg.gameObject.transform;
    }

    if (boltNum == 2) {
      transformToShakeScale = boltSlot2Bg.gameObject.transform;
    }

    if (boltNum == 3) {
      transformToShakeScale = boltSlot3Bg.gameObject.transform;
    }

    // The main bar eases to its target over 0.35 seconds.
    Tween tween = mainBoltProgressBar.DOFillAmount(newMainBolt, 0.35f).SetEase(Ease.InOutSine);
    tween.onComplete = delegate {
      if (transformToShakeScale != null) {
      }
    };
  }
}
