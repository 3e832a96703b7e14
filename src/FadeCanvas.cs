/*
 * Fades a CanvasGroup's alpha with coroutines driven by Time.unscaledDeltaTime, so fades keep
 * running while Time.timeScale is zero. Each public method first makes sure a CanvasGroup exists,
 * adding one if needed. It then stops all running coroutines, so a new fade or a Set call cancels
 * any fade in progress. Fading out blocks raycasts at once, and only a finished fade in turns them
 * back on.
 */
using UnityEngine;
using System.Collections;
using System;

public class FadeCanvas : MonoBehaviour
{
    private CanvasGroup _thisCanvasGroup;
    private bool _disableOnFadeOut;

    private void GetReferences()
    {
        if (_thisCanvasGroup == null)
            _thisCanvasGroup = GetComponent<CanvasGroup>();

        if (_thisCanvasGroup == null)
            _thisCanvasGroup = gameObject.AddComponent<CanvasGroup>();
    }

    public void Set(float alpha)
    {
        GetReferences();
        StopAllCoroutines();
        _thisCanvasGroup.alpha = alpha;
    }

    public void In(float speed, Action callback = null)
    {
        GetReferences();

        // The object is activated first because StartCoroutine cannot run on an inactive
        // GameObject.
        if (!gameObject.activeSelf)
            gameObject.SetActive(true);

        StopAllCoroutines();
        StartCoroutine(FadeInCorutine(speed, callback));
    }

    public void Out(float speed, bool disableOnFadeOut = true, Action callback = null)
    {
        GetReferences();

        if (!gameObject.activeSelf)
            gameObject.SetActive(true);

        StopAllCoroutines();
        _thisCanvasGroup.blocksRaycasts = false;
        StartCoroutine(FadeOutCorutine(speed, callback));
        // Assigned after StartCoroutine, but the coroutine reads the flag only after its first
        // yield, because alpha starts at 1 and the loop body always runs once.
        _disableOnFadeOut = disableOnFadeOut;
    }

    IEnumerator FadeOutCorutine(float speed, Action callback)
    {
        // Starts from full opacity whatever the current alpha is. With speed 2, alpha drops by 2
        // per second and reaches 0 after about 0.5 s.
        float alpha = 1;

        while (alpha >= 0f)
        {
            _thisCanvasGroup.alpha = alpha;
            yield return null;
            alpha -= speed * Time.unscaledDeltaTime;
        }

        // The loop stops once alpha goes below zero, so the value is clamped to exactly 0 here.
        _thisCanvasGroup.alpha = 0;
        if (gameObject.activeSelf && _disableOnFadeOut)
            gameObject.SetActive(false);

        callback?.Invoke();
    }

    IEnumerator FadeInCorutine(float speed, Action callback)
    {
        float alpha = 0;

        while (alpha <= 1f)
        {
            _thisCanvasGroup.alpha = alpha;
            yield return null;
            alpha += speed * Time.unscaledDeltaTime;
        }

        _thisCanvasGroup.alpha = 1;
        _thisCanvasGroup.blocksRaycasts = true;
        callback?.Invoke();
    }
}
