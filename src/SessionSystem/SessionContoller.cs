/*
 * Counts sessions in PlayerPrefs and reports the counts when gameplay tracking starts and on every
 * interval of an IntervalTrackerController. SessionAll counts every run, and SessionDay counts the
 * runs on the current calendar day; a static flag lets each rise at most once per run. Init
 * subscribes once to ApplicationStates, so app pauses and ads pause and resume the tracker. The
 * tracker exists only after StartTrackGamePlayEvent, and the pause, resume and stop methods do
 * nothing before then.
 */
using System;
using UnityEngine;

namespace SessionSystem
{
    public static class SessionContoller
    {
        static IntervalTrackerController _timeTracker;
        public static int SessionAll
        {
            get
            {
                // The first read in a run adds one to the stored total, and later reads return it
                // unchanged.
                if (!_incresedSession)
                {
                    _incresedSession = true;
                    PlayerPrefs.SetInt("SESSION_ALL", PlayerPrefs.GetInt("SESSION_ALL", 0) + 1);
                }
                return PlayerPrefs.GetInt("SESSION_ALL");
            }
        }
        static bool _incresedSession = false;
        static bool _incresedPerDaySession = false;
        public static int SessionDay()
        {
            // A missing date defaults to now and so counts as the same day. On the very first call
            // the stored count therefore becomes 0 + 1 = 1.
            DateTime dateTime = DateTime.Parse(PlayerPrefs.GetString("DAY_OF_SESSION", DateTime.Now.ToString()));
            DateTime today = DateTime.Now;
            // Example: a last session dated yesterday resets the count to 1, and a second run
            // today raises it to 2.
            if (dateTime.Day != today.Day || dateTime.Month != today.Month || dateTime.Year != today.Year)
            {
                PlayerPrefs.SetString("DAY_OF_SESSION", DateTime.Now.ToString());
                PlayerPrefs.SetInt("SESSION_DAY", 1);
                _incresedPerDaySession = true;
            }
            else
            {
                if (!_incresedPerDaySession)
                {
                    _incresedPerDaySession = true;
                    PlayerPrefs.SetString("DAY_OF_SESSION", DateTime.Now.ToString());
                    PlayerPrefs.SetInt("SESSION_DAY", PlayerPrefs.GetInt("SESSION_DAY", 0) + 1);
                }
            }

            return PlayerPrefs.GetInt("SESSION_DAY", 1);
        }
        static bool _inited = false;
        public static int NumberDay = 1;


        public static void Init()
        {
            if (_inited)
                return;

            CrossSceneSingelton<ApplicationStates>.Instance.OnGamePauseStateChanged += OnGamePauseState;
            CrossSceneSingelton<ApplicationStates>.Instance.OnAdShowStateChanged += OnAdShowState;

            _inited = true;
        }
        public static void StartTrackGamePlayEvent()
        {
            SessionLogger.LogRetentionEvent();
            SendEvent();
            // Both kinds of pause are enabled for this tracker. Each interval adds one to
            // NumberDay before the counts are reported again.
            _timeTracker = new IntervalTrackerController("sessionDay", true, true);
            _timeTracker.OnInterval += () =>
            {
                NumberDay++;
                SendEvent();
            };
            _timeTracker.StartTrack();
        }

        private static void SendEvent()
        {
            var sessionAll = SessionContoller.SessionAll;
            var sessionDay = SessionContoller.SessionDay();
            var numberDay = SessionContoller.NumberDay;
            SessionLogger.LogTimeEvent(sessionAll, sessionDay, numberDay);
        }

        public static void PauseTracking()
        {
            _timeTracker?.PauseTrack();
        }

        public static void ResumeTracking()
        {
            _timeTracker?.ResumeTrack();
        }

        public static void StopTracking()
        {
            _timeTracker?.StopTrack();
        }

        static void OnGamePauseState(bool paused){
            _timeTracker?.OnTrackPause(paused);
        }
        static void OnAdShowState(bool state){
            _timeTracker?.OnAdsShown(state);
        }
    }
}
