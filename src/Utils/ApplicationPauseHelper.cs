/*
 * Merges Unity's pause and focus callbacks into one static paused flag. ApplicationPausedEvent is
 * raised only when that flag changes, so losing focus and then pausing fires it once. The flag and
 * the event are shared by every instance.
 */
using UnityEngine;

namespace Utils
{
    public class ApplicationPauseHelper : MonoBehaviour
    {
        public delegate void ApplicationPausedDelegate(bool paused);
        public static event ApplicationPausedDelegate ApplicationPausedEvent;
        public static bool IsApplicationPaused { get; private set; }

        void OnApplicationPause(bool paused)
        {
            SetPauseState(paused);
        }

        void OnApplicationFocus(bool hasFocus)
        {
            SetPauseState(!hasFocus);
        }

        void SetPauseState(bool paused)
        {
            if (IsApplicationPaused != paused)
            {
                IsApplicationPaused = paused;
                if (ApplicationPausedEvent != null)
                    ApplicationPausedEvent(paused);
            }
        }
    }
}
