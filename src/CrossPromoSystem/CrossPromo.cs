/*
 * Static entry point of the cross promotion. Init makes the one AdInfoLoader; a request loads the
 * in-cut video entry (SMALL) or the interstitial entry (BIG) through it and reports the result on
 * the events below. Prepare puts the loaded entry's video on disk, show and hide open and close the
 * loaded entry. Every step is logged through CrossPromoLogger with the entry's name.
 */
using System;
using System.IO;
using System.Net;
using CrossPromoSystem.Log;
using UnityEngine;

namespace CrossPromoSystem
{
    public static class CrossPromo
    {
        public static event Action OnVideoIncutLoaded;
        public static event Action OnVideoInCutFailedLoad;
        public static event Action OnVideoInCutShow;
        public static event Action OnVideoInCutClose;

        public static event Action OnInterstitialLoaded;
        public static event Action OnInterstitialFailedLoad;
        public static event Action OnInterstitialShow;
        public static event Action OnInterstitialClose;

        /// <summary>
        /// The first request of each kind answers from the bundled entry in Resources.
        /// </summary>
        public static bool FirstPreloadLocal = true;

        /// <summary>
        /// The app id sent to the promo service; Application.identifier until set.
        /// </summary>
        public static string Identifier
        {
            get { return string.IsNullOrEmpty(_identifier) ? Application.identifier : _identifier; }
            set { _identifier = value; }
        }

        public static string AppVersion
        {
            get { return Application.version; }
        }

        public static string UniqueIdentifier
        {
            get { return SydaRo.Utils.GetDeviceId(); }
        }

        public static bool VideoIncutLoaded
        {
            get { return _videoInCut != null; }
        }

        public static bool InterstitialLoaded
        {
            get { return _interstitial != null; }
        }

        public static bool VideoIncutIsShown { get; private set; }
        public static bool InterstitiaIsShown { get; private set; }

        private static string _identifier;
        private static AdInfoLoader _loader;
        private static AdData _videoInCut;
        private static AdData _interstitial;

        private static Vector2 _videoInCutPosition;
        private static Vector2 _videoInCutSize;
        private static Vector2 _videoInCutAnchorMin;
        private static Vector2 _videoInCutAnchorMax;

        public static void Init()
        {
            if (_loader != null)
                return;

            _loader = new AdInfoLoader();
            _loader.OnLoaded += Loaded;
            _loader.OnFailed += (type, error) => Debug.Log("CROSS PROMO: " + type + " : " + error);
        }

        public static void RequestVideoInCut()
        {
            CrossPromoLogger.LogEvent(CROSS_TYPE.INCUT, CROSS_EVENT.REQUEST, string.Empty);
            _loader.Load(CROSS_TYPE.SMALL);
        }

        public static void RequestInterstitial()
        {
            CrossPromoLogger.LogEvent(CROSS_TYPE.INTER, CROSS_EVENT.REQUEST, string.Empty);
            _loader.Load(CROSS_TYPE.BIG);
        }

        public static void PrepareVideoInCut(Action onPrepared)
        {
            Prepare(_videoInCut, onPrepared);
        }

        public static void PrepareInterstitial(Action onPrepared)
        {
            Prepare(_interstitial, onPrepared);
        }

        public static void ShowVideoInCut()
        {
            if (_videoInCut == null)
                return;

            VideoIncutIsShown = true;
            Debug.Log("CROSS PROMO: in-cut at " + _videoInCutPosition + " size " + _videoInCutSize +
                      " anchors " + _videoInCutAnchorMin + " " + _videoInCutAnchorMax);
            Show(CROSS_TYPE.INCUT, _videoInCut);
            OnVideoInCutShow?.Invoke();
        }

        public static void ShowInterstitial()
        {
            if (_interstitial == null)
                return;

            InterstitiaIsShown = true;
            Show(CROSS_TYPE.INTER, _interstitial);
            OnInterstitialShow?.Invoke();
        }

        public static void HideVideoInCut()
        {
            if (!VideoIncutIsShown)
                return;

            VideoIncutIsShown = false;
            CrossPromoLogger.LogEvent(CROSS_TYPE.INCUT, CROSS_EVENT.HIDED, _videoInCut.Name);
            OnVideoInCutClose?.Invoke();
        }

        public static void HideInterstitial()
        {
            if (!InterstitiaIsShown)
                return;

            InterstitiaIsShown = false;
            CrossPromoLogger.LogEvent(CROSS_TYPE.INTER, CROSS_EVENT.HIDED, _interstitial.Name);
            OnInterstitialClose?.Invoke();
        }

        public static void SetVideoInCutPosition(Vector2 position, Vector2 size, Vector2 anchorMin, Vector2 anchorMax)
        {
            _videoInCutPosition = position;
            _videoInCutSize = size;
            _videoInCutAnchorMin = anchorMin;
            _videoInCutAnchorMax = anchorMax;
        }

        /// <summary>
        /// An entry whose Id is "null" is the loader's placeholder for a failed load; a failed
        /// load keeps the entry loaded before.
        /// </summary>
        private static void Loaded(AdData data)
        {
            var inCut = data.Type == CROSS_TYPE.SMALL;
            var type = inCut ? CROSS_TYPE.INCUT : CROSS_TYPE.INTER;

            if (data.Id == "null")
            {
                CrossPromoLogger.LogEvent(type, CROSS_EVENT.FAILED_LOAD, string.Empty);
                if (inCut)
                    OnVideoInCutFailedLoad?.Invoke();
                else
                    OnInterstitialFailedLoad?.Invoke();
                return;
            }

            if (inCut)
                _videoInCut = data;
            else
                _interstitial = data;

            CrossPromoLogger.LogEvent(type, CROSS_EVENT.LOADED, data.Name);
            if (inCut)
                OnVideoIncutLoaded?.Invoke();
            else
                OnInterstitialLoaded?.Invoke();
        }

        /// <summary>
        /// Downloads the entry's video to its local path unless it is there already; onPrepared
        /// runs once the video is on disk.
        /// </summary>
        private static void Prepare(AdData data, Action onPrepared)
        {
            if (data == null)
                return;

            if (data.VideoLoaded)
            {
                onPrepared?.Invoke();
                return;
            }

            var wc = new WebClient();
            wc.DownloadFileCompleted += (sender, e) =>
            {
                wc.Dispose();
                if (e.Error != null)
                {
                    // WebClient leaves the file it opened; AdInfoLoader takes any file there as loaded.
                    File.Delete(data.LocalVideoPath);
                    Debug.Log("CROSS PROMO: video of " + data.Name + " not loaded: " + e.Error.Message);
                    return;
                }

                data.VideoLoaded = true;
                onPrepared?.Invoke();
            };

            wc.DownloadFileAsync(new Uri(data.VideoUrl), data.LocalVideoPath);
        }

        private static void Show(CROSS_TYPE type, AdData data)
        {
            Debug.Log("CROSS PROMO: " + data.Name + ": " + string.Join(" ", data.Title) + " [" + data.CallToAction + "]");
            CrossPromoLogger.LogEvent(type, CROSS_EVENT.SHOWED, data.Name);
        }
    }
}
