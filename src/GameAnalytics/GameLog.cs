/*
 * Routes gameplay events to SydaRo.Logger and echoes each one to the Unity console. The enum
 * overloads pass the member name from ToString to the string overloads, which do the sending. The
 * console line is prefixed by kind, so LogLevelEvent("START", 3) prints GAME LEVEL: START: 3.
 */
using SydaRo;
using UnityEngine;

namespace GameAnalytics
{
    public static class GameLog
    {
        public static void LogActionEvent(GAME_EVENT @event)
        {
            LogActionEvent(@event.ToString());
        }

        public static void LogActionEvent(GAME_ACTION @event)
        {
            LogActionEvent(@event.ToString());
        }

        public static void LogLevelEvent(GAME_EVENT @event,int level)
        {
            LogLevelEvent(@event.ToString(), level);
        }

        public static void LogMissionEvent(GAME_EVENT @event, int mission)
        {
            LogMissionEvent(@event.ToString(), mission);
        }

        public static void LogActionEvent(string @event)
        {
            SydaRo.Logger.LogGameActionEvent(@event);
            LocalLog("GAME ACTION: " + @event);
        }
        public static void LogLevelEvent(string @event,int level)
        {
            SydaRo.Logger.LogLevelEvent(@event,level);
            LocalLog("GAME LEVEL: " + @event+": "+level);
        }
        public static void LogMissionEvent(string @event, int mission)
        {
            SydaRo.Logger.LogMissionEvent(@event, mission);
            LocalLog("GAME MISSION: " + @event + ": " + mission);
        }



        private static void LocalLog(string massage)
        {
            Debug.Log(massage);
        }
    }
}
