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
		public static void FadeOut(this AudioSource a, float duration)
		{
			if (a == null)
				return;
			// The coroutine runs on a MonoBehaviour on the same GameObject; without one, no fade
			// happens.
			if (a.GetComponent<MonoBehaviour>() == null)
				return;
			a.GetComponent<MonoBehaviour>().StartCoroutine(FadeOutCore(a, duration));
		}


		private static IEnumerator FadeOutCore(AudioSource a, float duration)
		{
			var _startVolume = a.volume;
			while (a.volume > 0)
			{
				// Example: start volume 0.8, duration 2, 0.02 s frames gives 0.008 per frame, so
				// the source is silent after about 100 frames, or 2 seconds.
				a.volume -= _startVolume * Time.deltaTime / duration;
				yield return new WaitForEndOfFrame();
			}

			a.Stop();
			a.volume = _startVolume;
		}
	}
}
