/*
 * Fades an AudioSource to silence over a given time with a coroutine, then stops it and puts its
 * volume back.
 */
using System.Collections;
using UnityEngine;

namespace UnityEngine
{
	public static class AudioSourceExtensions
	{
		public static void FadeOut(this AudioSource audioSource, float duration)
		{
			if (audioSource == null)
				return;
			// The coroutine runs on a MonoBehaviour on the same GameObject; without one, no fade
			// happens.
			if (audioSource.GetComponent<MonoBehaviour>() == null)
				return;
			audioSource.GetComponent<MonoBehaviour>().StartCoroutine(FadeOutCore(audioSource, duration));
		}


		private static IEnumerator FadeOutCore(AudioSource audioSource, float duration)
		{
			var startVolume = audioSource.volume;
			while (audioSource.volume > 0)
			{
				// Example: start volume 0.8, duration 2, 0.02 s frames gives 0.008 per frame, so
				// the source is silent after about 100 frames, or 2 seconds.
				audioSource.volume -= startVolume * Time.deltaTime / duration;
				yield return new WaitForEndOfFrame();
			}

			audioSource.Stop();
			audioSource.volume = startVolume;
		}
	}
}
