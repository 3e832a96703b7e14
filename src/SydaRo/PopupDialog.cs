/*
 * Shows a native Android dialog with optional positive and negative callbacks, and can ask the
 * native side to close the app. PopupDialog creates the activity reference and one shared
 * UnityDialogListener on first use. The listener is an AndroidJavaProxy, so the native dialog
 * calls OnPositiveBtnClick or OnNegativeBtnClick back into C#. Those invoke whichever callbacks
 * the latest ShowDialogPopup stored. Off Android, every call does nothing.
 */
using System;
using UnityEngine;

namespace SydaRo
{
    public class PopupDialog
    {
        private static AndroidJavaClass _unityPlayerClass;
        private static AndroidJavaObject _unityActivity;

        private static UnityDialogListener _dialog;
        private static bool _inited;

        /// <summary>
        /// The _inited guard makes sure the activity and listener are created once and shared by
        /// all later calls.
        /// </summary>
        private static void Init()
        {
            if (Application.platform == RuntimePlatform.Android && _inited == false)
            {
                _inited = true;
                _unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                _unityActivity = _unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");

                _dialog = new UnityDialogListener();
            }
        }

        public static void CloseApp()
        {
            Init();

            if (Application.platform == RuntimePlatform.Android)
            {
                // CallStatic on the activity object invokes a static close method on the
                // activity's class, with the activity as its argument.
                _unityActivity.CallStatic("close", _unityActivity);
            }
        }

        public static void Show(string massage, Action positive = null, Action negative = null)
        {
            Init();

            if (Application.platform == RuntimePlatform.Android)
            {
                _dialog.ShowDialogPopup(massage, positive, negative);
            }
        }
    }
    
    public class UnityDialogListener : AndroidJavaProxy
    {
        private AndroidJavaClass _unityPlayerClass;
        private AndroidJavaObject _unityActivity;
        private AndroidJavaObject _utils;
        
        public event Action PositiveBtnClickEvent;
        public event Action NegativeBtnClickEvent;

        /// <summary>
        /// The base constructor names the native interface that this proxy implements, so the
        /// native helper can call the click methods below by name.
        /// </summary>
        public UnityDialogListener() : base("com.galrotor.ext.ads.game.helper.UnityDialogListener")
        {
            _unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            _unityActivity = _unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
            _utils = new AndroidJavaObject("com.galrotor.ext.ads.game.helper.PlatformUtils");
        }

        public void ShowDialogPopup(string massage, Action positive, Action negative)
        {
            // The native dialog is shown before the callbacks are swapped in. Clearing the events
            // first drops the callbacks of any earlier dialog, so only the latest pair can fire.
            _utils.CallStatic("showDialogPopup", _unityActivity, this, massage);

            PositiveBtnClickEvent = null;
            NegativeBtnClickEvent = null;
            
            PositiveBtnClickEvent += positive;
            NegativeBtnClickEvent += negative;
        }

        public void OnPositiveBtnClick()
        {
            PositiveBtnClickEvent?.Invoke();
        }

        public void OnNegativeBtnClick()
        {
            NegativeBtnClickEvent?.Invoke();
        }
    }
}
