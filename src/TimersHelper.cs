/*
 * Runs callbacks after a delay on one cross-scene object. Keyed timers can be restarted or
 * cancelled by their key.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using DG.Tweening;
using System.Collections.Generic;

public class TimersHelper : CrossSceneSingelton<TimersHelper>
{
    Dictionary<string, IEnumerator> _timers = new Dictionary<string, IEnumerator>();
    public void DelayedCall(float time, Action callback)
    {
        StartCoroutine(Delay(time, callback));
    }

    public void StartTimer(string key, int time, Action callback){
        // Starting a key that is already running cancels the earlier timer first, so only the
        // newest callback fires.
        StopTimer(key);
        var enumerator = Timer(time, callback);
        if(!_timers.ContainsKey(key)){
            _timers.Add(key, enumerator);
        }
        else{
            _timers[key] = enumerator;
        }
        // The stored enumerator is the one StopTimer later passes to StopCoroutine.
        StartCoroutine(enumerator);
    }
    public void StopTimer(string key)
    {
        if (_timers.ContainsKey(key))
        {
            if (_timers[key] != null)
            {
                StopCoroutine(_timers[key]);
            }
        }
    }

    IEnumerator Timer(int seconds, Action callback)
    { 
        // WaitForSeconds counts scaled time, so changes made by TimeScaler stretch or shorten
        // these delays.
        yield return new WaitForSeconds(seconds);
        callback();
    }

    IEnumerator Delay(float time, Action callback)
	{
		yield return new WaitForSeconds(time);
		if (callback != null)
		{
			callback();
		}
	}
}
