/*
 * A collectible carried by a train; parentTrain must be set before Collect is called. Collect
 * removes it from the train's pickups, plays an unparented particle effect that is destroyed after
 * 2 seconds, and spawns a 100-coin effect. It then plays a sound and destroys the pickup 0.01
 * seconds later.
 */
using DG.Tweening;
using UnityEngine;

public class Pickup : MonoBehaviour {
  [Header("Settings")]
  [Space(10)]
  public int pickupType;
  [HideInInspector]
  public Train parentTrain;
  BoxCollider boxCollider;

  void Awake() {
    boxCollider = GetComponent<BoxCollider>();
  }

  public void Collect() {
    parentTrain.pickups.Remove(gameObject);
    var effect = Instantiate(GameManager.Instance.collectPickupEffect, gameObject.transform.position, gameObject.transform.rotation);
    effect.transform.SetParent(transform);
    effect.transform.SetParent(null);
    effect.GetComponent<ParticleSystem>().Play();
    var coins = 100;
    EffectsManager.Instance.CreateCoin(gameObject.transform.position, coins);
    Destroy(effect, 2);
    GameManager.Instance.sfxSource.PlayOneShot(GameManager.Instance.carparked);
    Destroy(gameObject, 0.01f);
  }
}
