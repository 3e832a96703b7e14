/*
 * Tests session counting and gameplay tracking, which report through SessionLogger.OnLogEvent as
 * all/day/number strings, plus DateTracker and ApplicationPauseHelper. Each test gets its own
 * temporary folder and passes it to every NewRun, so saved prefs carry from one simulated run to
 * the next within a test. Engine time drives the tracker's repeats, while DateTracker reads the
 * real clock. So the tests move saved start times back to mark time as spent.
 */
using SessionSystem;
using UnityEngine;
using UnityEngine.StandIn;
using Utils;
using Xunit;

public class SessionTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("sessions").FullName;
    private readonly List<string> _reports = new List<string>();

    public SessionTests()
    {
        TestRun.NewRun(_dir);
        SessionLogger.OnLogEvent += Report;
    }

    public void Dispose()
    {
        // Tracking is stopped so that it reports nothing into later tests.
        SessionContoller.StopTracking();
        SessionLogger.OnLogEvent -= Report;
    }

    private void Report(string all, string day, string number) => _reports.Add(all + "/" + day + "/" + number);

    [Fact]
    public void SessionsCountOncePerRunAndTheDayCountStartsAtOneOnANewDay()
    {
        // Reading the count twice within one run does not count twice.
        Assert.Equal(1, SessionContoller.SessionAll);
        Assert.Equal(1, SessionContoller.SessionAll);
        Assert.Equal(1, SessionContoller.SessionDay());
        Assert.Equal(1, SessionContoller.SessionDay());
        // The next run reads back the day it counted under.
        Assert.Equal(DateTime.Now.Date, DateTime.Parse(PlayerPrefs.GetString("DAY_OF_SESSION")).Date);

        TestRun.NewRun(_dir);
        // A new run on the same day raises both counts.
        Assert.Equal(2, SessionContoller.SessionAll);
        Assert.Equal(2, SessionContoller.SessionDay());
        Assert.Equal(2, SessionContoller.SessionDay());

        // A run on the next day.
        PlayerPrefs.SetString("DAY_OF_SESSION", DateTime.Now.AddDays(-1).ToString());
        TestRun.NewRun(_dir);
        Assert.Equal(3, SessionContoller.SessionAll);
        Assert.Equal(1, SessionContoller.SessionDay());
        Assert.Equal(1, SessionContoller.SessionDay());
    }

    [Fact]
    public void TrackingReportsAtStartAndEvery15SecondsFor20Minutes()
    {
        int retention = 0;
        Action onRetention = () => retention++;
        SessionLogger.OnLogRetentionEvent += onRetention;
        try
        {
            // Starting the tracking reports at once and sends the single retention event.
            SessionContoller.Init();
            SessionContoller.StartTrackGamePlayEvent();
            Assert.Equal(new[] { "1/1/1" }, _reports);
            Assert.Equal(1, retention);

            // The next report is due 15 s later: none at 14.9 s, one by 15.1 s.
            Engine.Run(14.9f);
            Assert.Single(_reports);
            Engine.Run(0.2f);
            Assert.Equal("1/1/2", _reports.Last());

            // Reports stop after 20 minutes. 1200 s / 15 = 80 intervals, plus the first report,
            // make 81; without the limit, the 1215.1 s run so far would hold 82. The third number
            // counts reports.
            Engine.Run(1200);
            Assert.Equal(81, _reports.Count);
            Assert.Equal("1/1/81", _reports.Last());
            Assert.Equal(1, retention);
        }
        finally
        {
            SessionLogger.OnLogRetentionEvent -= onRetention;
        }
    }

    [Fact]
    public void PauseFocusAndAdShowsPauseTrackingWhichResumesWithWhatWasLeftOfTheInterval()
    {
        SessionContoller.Init();
        SessionContoller.StartTrackGamePlayEvent();
        Engine.Run(5);
        // The tracker measures the spent part of an interval on the clock: say 10 s of it passed.
        new DateTracker("start_sessionDay").SetStartTime(DateTime.Now.AddSeconds(-10));

        // Pause alone, or a shown ad while the app keeps focus, does not pause the game.
        Engine.SendApplicationPause(true);
        CrossSceneSingelton<ApplicationStates>.Instance.OnShowAd();
        Engine.Run(10.2f);
        Assert.Equal(2, _reports.Count);

        // The ad takes the focus: paused until the app is back.
        new DateTracker("start_sessionDay").SetStartTime(DateTime.Now.AddSeconds(-10));
        // Losing focus pauses tracking: 60 s of engine time, and then an unpause without focus,
        // bring no report.
        Engine.SendApplicationFocus(false);
        Engine.Run(60);
        Assert.Equal(2, _reports.Count);
        Thread.Sleep(1100); // a second of the clock passes while paused
        Engine.SendApplicationPause(false);
        Engine.Run(30);
        Assert.Equal(2, _reports.Count);
        Engine.SendApplicationFocus(true);
        CrossSceneSingelton<ApplicationStates>.Instance.OnCloseAd();
        Engine.Run(2);

        // Paused again in the same interval: the pause before does not count as spent.
        Engine.SendApplicationFocus(false);
        Engine.SendApplicationPause(true);
        Engine.Run(30);
        Engine.SendApplicationPause(false);
        Engine.SendApplicationFocus(true);
        Engine.Run(4.5f);
        Assert.Equal(2, _reports.Count);
        Engine.Run(0.6f);
        Assert.Equal(3, _reports.Count);
        // From then on, reports come every 15 s.
        Engine.Run(15);
        Assert.Equal(4, _reports.Count);

        SessionContoller.StopTracking();
        // After StopTracking, 30 s bring no report.
        Engine.Run(30);
        Assert.Equal(4, _reports.Count);
    }

    [Fact]
    public void DateTrackerKeepsEndAndStartTimesAcrossRuns()
    {
        var start = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Local);
        // A tracker with nothing saved counts as ended.
        Assert.True(new DateTracker("bonus").TimeEnded);
        new DateTracker("bonus").SetEndTime(2);
        new DateTracker("bonus").SetStartTime(start);

        TestRun.NewRun(_dir);
        var tracker = new DateTracker("bonus");
        Assert.False(tracker.TimeEnded);
        // SetEndTime(2) sets the end about two hours ahead, which the next run reads back as 119
        // to 120 minutes.
        Assert.InRange(tracker.TimeUntilSaveEnd.TotalMinutes, 119, 120);
        Assert.Equal(start, tracker.StartTime);
        // For a start time long past, TimeUntilSaveStart is over a year.
        Assert.True(tracker.TimeUntilSaveStart > TimeSpan.FromDays(365));
        // An end set a second ago counts as ended.
        tracker.SetEndTime(DateTime.Now.AddSeconds(-1));
        Assert.True(tracker.TimeEnded);
    }

    [Fact]
    public void ApplicationPauseHelperMergesPauseAndFocus()
    {
        var events = new List<bool>();
        ApplicationPauseHelper.ApplicationPausedDelegate onPaused = events.Add;
        ApplicationPauseHelper.ApplicationPausedEvent += onPaused;
        try
        {
            new GameObject("pause").AddComponent<ApplicationPauseHelper>();
            // One frame lets the helper start before the events are sent.
            Engine.Step();
            Engine.SendApplicationFocus(false);
            Engine.SendApplicationPause(true);
            Assert.True(ApplicationPauseHelper.IsApplicationPaused);
            Engine.SendApplicationPause(false);
            Engine.SendApplicationFocus(true);
            // Losing focus and then pausing raise one paused event, and unpausing and then
            // regaining focus raise one resumed event, so the listener sees just true, then false.
            Assert.Equal(new[] { true, false }, events);
        }
        finally
        {
            ApplicationPauseHelper.ApplicationPausedEvent -= onPaused;
        }
    }
}
