/*
 * Checks the logging classes. Each logger raises its static events to listeners and writes one
 * formatted line to Unity's log; the error tracker reports each distinct error or exception stack
 * once; and SydaRo.Logger logs that it is disabled when initialised. Every test starts a fresh run
 * and collects the condition of each log line through Application.logMessageReceived. Dispose
 * unhooks that handler and clears the engine's recorded exceptions.
 */
using AdsSystem;
using GameAnalytics;
using SessionSystem;
using SydaRo;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class LogTests : IDisposable
{
    /// <summary>
    /// Throws on every frame, so the tracker sees the same exception stack many times.
    /// </summary>
    private class Thrower : MonoBehaviour
    {
        void Update() => throw new InvalidOperationException("boom");
    }

    /// <summary>
    /// _lines holds the logged conditions; _heard holds what the event listeners and the error
    /// tracker received.
    /// </summary>
    private readonly List<string> _lines = new List<string>();
    private readonly List<string> _heard = new List<string>();

    public LogTests()
    {
        TestRun.NewRun();
        Application.logMessageReceived += OnLine;
    }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLine;
        Engine.ClearExceptions();
    }

    private void OnLine(string condition, string stackTrace, LogType type) => _lines.Add(condition);

    [Fact]
    public void GameAdsRateUsAndSessionLogsReachTheirListeners()
    {
        AdsEventHandler ads = (s, t, e) => _heard.Add($"ads {s} {t} {e}");
        AdsEventHandlerWithPlacement placed = (s, t, e, p) => _heard.Add($"ads {s} {t} {e} {p}");
        AdsEventHandlerWithError failed = (s, t, e, error, p) => _heard.Add($"ads {s} {t} {e} {error} {p}");
        Action<string> rateUs = e => _heard.Add("rate " + e);
        Action<string, string, string> session = (a, d, n) => _heard.Add($"session {a} {d} {n}");
        Action retention = () => _heard.Add("retention");
        AdsLogger.OnLogEvent += ads;
        AdsLogger.OnLogEventWithPlacement += placed;
        AdsLogger.OnLogEventWithErrorAndPlacement += failed;
        RateUsLogger.OnLogEvent += rateUs;
        SessionLogger.OnLogEvent += session;
        SessionLogger.OnLogRetentionEvent += retention;
        // The events are static and outlive the test, so every handler is removed in finally even
        // if a call throws.
        try
        {
            AdsLogger.LogEvent(AD_SOURCE.ADMOB, AD_TYPE.BANNER, AD_EVENT.REQUEST);
            AdsLogger.LogEvent(AD_SOURCE.FB, AD_TYPE.INTER, AD_EVENT.SHOW, "p1");
            AdsLogger.LogEvent(AD_SOURCE.UNITY, AD_TYPE.REWARDED, AD_EVENT.FAILED, "No fill", "p2");
            RateUsLogger.LogEvent("RATE_5");
            SessionLogger.LogTimeEvent(3, 2, 1);
            SessionLogger.LogRetentionEvent();
            GameLog.LogLevelEvent(GAME_EVENT.PASSLEVEL, 7);
            GameLog.LogActionEvent(GAME_ACTION.REMOVE_ADS_CLICK);
        }
        finally
        {
            AdsLogger.OnLogEvent -= ads;
            AdsLogger.OnLogEventWithPlacement -= placed;
            AdsLogger.OnLogEventWithErrorAndPlacement -= failed;
            RateUsLogger.OnLogEvent -= rateUs;
            SessionLogger.OnLogEvent -= session;
            SessionLogger.OnLogRetentionEvent -= retention;
        }
        // The listeners hear the ads, rate-us and session calls in order, while the game-log calls
        // reach only the log.
        Assert.Equal(new[] {
            "ads ADMOB BANNER REQUEST", "ads FB INTER SHOW p1", "ads UNITY REWARDED FAILED No fill p2",
            "rate RATE_5", "session 3 2 1", "retention" }, _heard);
        // Each ads line is source, type and event, with the error after "=". Placements stay out
        // of the log line, and the retention event writes no line.
        Assert.Equal(new[] {
            "ADMOB: BANNER : REQUEST", "FB: INTER : SHOW", "UNITY: REWARDED : FAILED = No fill", "RATE US: RATE_5",
            "sessionAll=3&sessionDay=2&numberDay=1", "GAME LEVEL: PASSLEVEL: 7", "GAME ACTION: REMOVE_ADS_CLICK" }, _lines);
        // SydaRo.Logger keeps the level for the cross-promo events even off Android.
        Assert.Equal(7, PlayerPrefs.GetInt("LOG_LEVEL_CURRENT"));
    }

    /// <summary>
    /// Two separate methods give two different call stacks; messages logged through the same method
    /// count as one error.
    /// </summary>
    private static void ErrorHere(string message) => Debug.LogError(message);
    private static void ErrorThere(string message) => Debug.LogError(message);

    [Fact]
    public void ErrorTrackerReportsEachErrorAndExceptionStackOnce()
    {
        UnityErrorTracker.Instance.OnLogError += (type, error, stack) => _heard.Add(type + " " + error);
        Engine.Step();

        foreach (var message in new[] { "first", "again from the same place" })
            ErrorHere(message);
        ErrorThere("other place");
        Debug.LogWarning("warning");
        Debug.Log("message");
        new GameObject("thrower").AddComponent<Thrower>();
        Engine.Run(0.1f);

        // The second message from ErrorHere, the warning and the plain message are not reported.
        Assert.Equal(new[] { "ERROR first", "ERROR other place" }, _heard.Take(2));
        Assert.Equal(3, _heard.Count);
        // The thrower failed on more than one frame, yet it is reported once, as EXCEPTION with
        // its message.
        Assert.StartsWith("EXCEPTION ", _heard[2]);
        Assert.Contains("boom", _heard[2]);
        Assert.True(Engine.Exceptions.Count > 1);
    }

    [Fact]
    public void SydaRoLoggerStaysOffOffAndroid()
    {
        try
        {
            // Init runs twice, once enabled off Android and once disabled on Android. Each run
            // logs "Logger Disabled", hence the count of 2.
            SydaRo.Logger.Enabled = true;
            SydaRo.Logger.Init();
            Engine.Platform = RuntimePlatform.Android;
            SydaRo.Logger.Enabled = false;
            SydaRo.Logger.Init();
            // Back off Android and enabled, these calls must all run without throwing.
            Engine.Platform = RuntimePlatform.LinuxPlayer;
            SydaRo.Logger.Enabled = true;
            // Nothing reaches the Java side, which does not exist here.
            GameLog.LogMissionEvent(GAME_EVENT.RESTART, 2);
            SydaRo.Logger.LogSessionEvent("1", "1", "1");
            SydaRo.Logger.LogAdErrorAndPlacementEvent("ADMOB", "INTER", "FAILED", "No fill", "p");
            SydaRo.Logger.LogCrossEvent("INTER", "SHOW", "app");
            SydaRo.Logger.LogErrorEvent("ERROR", "e", "s");
        }
        finally
        {
            // Enabled is static, so it is reset for the tests that follow.
            SydaRo.Logger.Enabled = false;
        }
        Assert.Equal(2, _lines.Count(line => line == "Logger Disabled"));
    }
}
