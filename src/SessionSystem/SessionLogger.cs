/*
 * Relays session events. Time counts go to the Unity console and to OnLogEvent subscribers as
 * strings, retention starts go to OnLogRetentionEvent, and LogEvent writes only to the console.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SessionSystem
{
    public class SessionLogger
    {

        public static event Action<string, string, string> OnLogEvent;
        public static event Action OnLogRetentionEvent;
        public static void LogRetentionEvent()
        {
            OnLogRetentionEvent?.Invoke();
        }
        public static void LogTimeEvent(int sessionAll, int sessionDay, int numberDay)
        {
            Debug.Log("sessionAll=" + sessionAll + "&sessionDay=" + sessionDay + "&numberDay=" + numberDay);
            OnLogEvent?.Invoke(sessionAll.ToString(), sessionDay.ToString(), numberDay.ToString());
        }


        public static void LogEvent(string e)
        {
            Debug.Log(e);
        }
    }
}
