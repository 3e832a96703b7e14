// Stands in for the Google Mobile Ads network and the plug-in's main-thread dispatcher: loads and shows answer on later frames.
using System;
using System.Collections;
using UnityEngine;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// A hidden DontDestroyOnLoad runner, so every ad callback comes on the frame loop. A load
    /// answers on the next frame: filled, or "No fill" for an empty ad unit id. A shown ad logs its
    /// impression on the next frame and closes by itself on the frame after.
    /// </summary>
    internal class AdNetwork : MonoBehaviour
    {
        private static AdNetwork _runner;

        internal static void Load(string adUnitId, Action onLoaded, Action<string> onFailed)
        {
            Later(() =>
            {
                if (string.IsNullOrEmpty(adUnitId)) onFailed("No fill");
                else onLoaded();
            });
        }

        internal static void Show(string format, string adUnitId, Action onOpened, Action onClosed)
        {
            Later(() =>
            {
                Debug.Log("GoogleMobileAds: " + format + " impression, ad unit " + adUnitId);
                onOpened();
                Later(onClosed);
            });
        }

        internal static void Later(Action action)
        {
            if (_runner == null)
            {
                var holder = new GameObject("GoogleMobileAds");
                DontDestroyOnLoad(holder);
                _runner = holder.AddComponent<AdNetwork>();
            }
            _runner.StartCoroutine(NextFrame(action));
        }

        private static IEnumerator NextFrame(Action action)
        {
            yield return null;
            action();
        }
    }
}
