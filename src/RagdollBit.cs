/*
 * A debris piece that waits 1 second after Start, fades every material on its child renderers to
 * transparent over 0.8 seconds, and then deactivates itself. The renderers are collected in Awake,
 * so SetStartColor works from then on.
 */
using System.Collections;
using UnityEngine;

public class RagdollBit : MonoBehaviour {
  float timeDisappear = 0.8f;
  float timeBeforeDisappear = 1f;
  private AudioSource source;
  private Renderer[] renderers;

  public static float lastSoundTime;
  private IEnumerator fadeCoroutine;

  void Awake() {
    renderers = GetComponentsInChildren<Renderer>();
  }

  /// <summary>
  /// Each frame of the fade switches the materials to the Fade blend mode so that alpha changes
  /// show.
  /// </summary>
  IEnumerator Fade() {
    var _fadeTimeLeft = timeDisappear;

    while (timeBeforeDisappear > 0) {
      timeBeforeDisappear -= Time.deltaTime;
      yield return null;
    }

    while (_fadeTimeLeft > 0) {
      _fadeTimeLeft -= Time.deltaTime;

      foreach (var r in renderers) {
        foreach (var m in r.materials) {
          StandardShaderUtils.ChangeRenderMode(m, StandardShaderUtils.BlendMode.Fade);
          var c = m.color;
          // Alpha is the share of fade time left, e.g. 0.4 of 0.8 seconds gives 0.5.
          c.a = _fadeTimeLeft / timeDisappear;
          m.color = c;
        }
      }

      yield return null;
    }

    gameObject.SetActive(false);
  }

  void Start() {
    source = GetComponent<AudioSource>();
    fadeCoroutine = Fade();
    StartCoroutine(fadeCoroutine);
  }

  public void SetStartColor(Color color) {
    foreach (var rend in renderers) {
      foreach (var m in rend.materials) {
        m.color = color;
      }
    }
  }
}
