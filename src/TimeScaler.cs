/*
 * Moves Time.timeScale smoothly toward a target over several frames, and Reset puts it straight
 * back to 1.
 */
using System.Collections;
using UnityEngine;

public class TimeScaler : CrossSceneSingelton<TimeScaler>
{
    public void Reset(){
        StopAllCoroutines();
        Time.timeScale = 1f;
    }
	public void Scale(float timeScale, float time){
		StopAllCoroutines();
		StartCoroutine(ScaleCoroutine(timeScale, time));
	}

	IEnumerator ScaleCoroutine(float timeScale, float time){
		var lastTimescale = Time.timeScale;
		var nextTimeScale = lastTimescale;
		while(nextTimeScale != timeScale){
			// The step uses unscaled time, so it still advances when the scale is 0. The loop ends
			// only when Lerp returns exactly the target.
			nextTimeScale = Mathf.Lerp(Time.timeScale, timeScale, time * Time.unscaledDeltaTime);
			Time.timeScale = nextTimeScale;
			yield return null;
		}
	}
}
