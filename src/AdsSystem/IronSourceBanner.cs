/*
 * Banner for the IronSource source that never loads or shows. Request stores the callback and
 * answers it with false at once. Show and Dispose do nothing, so IsLoaded, InRequesting and
 * IsShown keep their default false.
 */
using System;
using UnityEngine;
using AdsSystem;

namespace AdsSystem
{
    [Serializable]
    public class IronSourceBanner : IAdBunner
    {

        public bool IsLoaded { get; private set; }
        public bool InRequesting { get; private set; }
        public bool Disabled { get; set; }
        public bool IsShown { get; private set; }

        private Action<bool> OnLoaded;
        private Action OnShown;
        private Action OnHided;

        private string _id;

        public IronSourceBanner() {

        }

        public void Show(Action shownCalback = null, Action hidedCalback = null) {
        }

        /// <summary>
        /// Disabled is not checked; the reply is false in every case. The callback stays stored
        /// until Unsubscribe or the next Request, but nothing here calls it again.
        /// </summary>
        public void Request(string id, BannerSize size = BannerSize.SMART_BANNER, BannerPosition position = BannerPosition.BOTTOM, Action<bool> loadedCallback = null) {
            OnLoaded = null;
            OnLoaded += loadedCallback;
            if(OnLoaded != null) OnLoaded(false);
        }

        public void Unsubscribe() {
            OnLoaded = null;
            OnHided = null;
            OnShown = null;
        }

        public void Dispose() {
        }
    }
}
