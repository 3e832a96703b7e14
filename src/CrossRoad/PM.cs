/*
 * Keeps one instance alive across scene loads that can download a JSON document over HTTP and
 * write it into the fields of LevelSettings.Instance. Awake claims the static Instance and Start
 * destroys any later copy. The not-forced path also raises onRemoteConfigDownloaded after the
 * settings are applied. The static ints are shared by every scene.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace CrossRoad
{
    public class PM : MonoBehaviour
    {
        public Action onRemoteConfigDownloaded;
        public static PM Instance;

        public static int GamesAdsCounter;
        public static int DeadsAdsCounter;

        public static string configURL =
            "http://config.example/assetbundlefiles/ParkIt/levels.json";


        public static event Action VideoWatched;
        
        IEnumerator DownloadJson()
        {
            var _www = new WWW(configURL);
            // Waits until the request finishes, so error and text are final when read.
            yield return _www;

            if (_www.error == null)
            {
                ProcessJson(_www.text);
            }
            else
            {
                Debug.Log("ERROR: " + _www.error);
            }
        }

        void ProcessJson(string jsonString)
        {
            // FromJsonOverwrite replaces only the fields present in the JSON, so any field it
            // omits keeps its local value.
            JsonUtility.FromJsonOverwrite(jsonString, LevelSettings.Instance);
        }

        void ProcessJsonNotForced(string jsonString)
        {
            JsonUtility.FromJsonOverwrite(jsonString, LevelSettings.Instance);
            // Listeners run only after the overwrite, so they see the remote values, and ?. skips
            // the call when no listener is attached.
            onRemoteConfigDownloaded?.Invoke();
        }

        IEnumerator DownloadJsonNotForced()
        {
            var _www = new WWW(configURL);
            yield return _www;

            if (_www.error == null)
            {
                ProcessJsonNotForced(_www.text);
            }
            else
            {
                Debug.Log("ERROR: " + _www.error);
            }
        }

        void Start()
        {
            // A duplicate's Awake found Instance already set and did not claim it, so Start
            // destroys that copy.
            if (Instance != this)
            {
                Destroy(gameObject);
            }
        }


        public void NonForcedGetRemote()
        {
            // With no network the game starts at once on the local settings.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Debug.Log("No internet connection, level settings...");
                GameManager.Instance.InitializeGame();
            }
            else
            {
                StartCoroutine(DownloadJsonNotForced());
            }
        }

        void Awake()
        {
            if (Instance == null)
            {
                DontDestroyOnLoad(gameObject);
                Instance = this;
            }
        }

        public void TryShowVideo()
        {
        }

        public void CacheAds()
        {
        }

        public void TryShowGameAds()
        {
        }

        public void TryShowDeadAds()
        {
        }
    }
}
