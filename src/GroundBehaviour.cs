/*
 * Moves a platform up and down in an endless yoyo tween that starts from a fixed base height. When
 * the platform's level is the active one, it plays a sound and particles at the low end of each
 * step. It turns its ring white while near the base. On trigger contact it either breaks into
 * ragdoll bits or crashes a car that touches it while it is raised. Start must run first, since
 * the tween callback and Update use the material and parent level that Start caches.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class GroundBehaviour : MonoBehaviour {
  [Header("References")]
  [Space(10)]
  public AudioSource source;
  public ParticleSystem particles;
  [HideInInspector]
  public float startY;

  bool isInMotion;

  [HideInInspector]
  public Material ringMaterial;
  Tween movementTween;

  private int callbackCount;
  GameLevel parentLevel;

  Color startRingColor;

  // Use this for initialization
  void Start() {
    // The ring is the renderer's second material; its starting color is stored so Update can fade
    // back to it.
    ringMaterial = GetComponent<Renderer>().materials[1];
    startRingColor = ringMaterial.color;
    // The GameLevel is taken from the grandparent, and the step callback compares its levelIndex
    // with the active level.
    parentLevel = gameObject.transform.parent.parent.GetComponent<GameLevel>();
  }

  public void ResetGround() {
    if (movementTween != null) {
      movementTween.Kill();
    }

    gameObject.transform.DOKill();
    var pos = gameObject.transform.position;
    pos.y = startY;
    gameObject.transform.position = pos;
  }

  public void SetPlatformInMotion(float platformJumpHeight, float platformJumpTime, Ease easeType) {
    isInMotion = true;
    // The base is fixed at -5.47, the same height Update measures against, rather than the
    // object's placed height.
    startY =  - 5.47f;
    var pos = gameObject.transform.position;
    pos.y = startY;
    gameObject.transform.position = pos;
    if (movementTween != null) {
      movementTween.Kill();
    }

    gameObject.transform.DOKill();
    // Any earlier tween is killed first so two movements never fight over the Y position; this one
    // rises by platformJumpHeight and comes back.
    movementTween = gameObject.transform.DOMoveY(startY + platformJumpHeight, platformJumpTime)
      .SetEase(easeType)
      .SetLoops(-1, LoopType.Yoyo);

    // With yoyo loops, the step callback fires at both the top and the bottom; the y < -5 test
    // keeps only the bottom (base -5.47).
    movementTween.onStepComplete = delegate {
      if (parentLevel.levelIndex == GameManager.Instance.activeLevel) {
        callbackCount++;
        if (gameObject.transform.position.y < -5) {
          source.Play();
          particles.Play();
        }
      }
    };
  }

  void Update() {
    // Worked example: at y = -5.0 the distance is 0.47, which is within 0.65, so the ring targets
    // white.
    var dif = Mathf.Abs(-5.47f - gameObject.transform.position.y);
    var color = ringMaterial.color;
    var targetColor = dif <= 0.65f ? Color.white : startRingColor;
    // A new color tween starts only when the current color differs from the target, and the old
    // tween is killed first.
    if (color != targetColor) {
      ringMaterial.DOKill();
      ringMaterial.DOColor(targetColor, 0.3f);
    }
  }

  void CollideWithTank() {
    ResetGround();
    var position = transform.position;
    position.y =  - 10;
    // The ragdoll bits spawn at y = -10, under the level, with the platform's rotation.
    Instantiate(GameManager.Instance.platformRagdollBits, position, transform.rotation, GameManager.Instance.ragdollParent);
    isInMotion = false;
    GameManager.Instance.FlashFadeIn(Color.yellow, 2, 1);
  }

  void OnTriggerEnter(Collider other) {
    if (!isInMotion)
      return;

    // A car that can destroy trains breaks the moving platform on any trigger contact, whichever
    // collider it is.
    if (CurrentCarManager.Instance.GetCurrentCarDefinition().canDestroyTrains) {
      CollideWithTank();
      return;
    }

    var car = other.GetComponent<TracksMovement>();
    if (car == null)
      return;

    if (car.isCompleted)
      return;

    if (!car.isCar)
      return;

    // A car crashes only when the platform is more than 0.85 above its base, e.g. base -5.47 at y
    // -4.5 gives 0.97.
    if (Mathf.Abs(startY - gameObject.transform.position.y) > 0.85f) {
      car.ForceCrash();
    }
  }
}
