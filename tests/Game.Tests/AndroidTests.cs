// NextCountToRate, GalrotorGlobalAdsDefauld, the native logger and the Android bridges:
// on the Android platform they reach the device stand-in of stubs/Android; off Android they stay inert.
using GlobalAdsService;
using RateUsSystem;
using SydaRo;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each test starts one run per platform and checks what lands in _log. The Android side shows
    /// up as messages starting with "ANDROID", so every platform difference is asserted as
    /// present-or-absent log lines.
    /// </summary>
    public class AndroidTests : IDisposable
    {
        readonly List<string> _log = new List<string>();

        /// <summary>
        /// xUnit builds a new instance for each test, so this handler fills only this test's list.
        /// Dispose unhooks it, which stops later tests' messages from being appended here.
        /// </summary>
        public AndroidTests() => Application.logMessageReceived += OnLog;

        public void Dispose() => Application.logMessageReceived -= OnLog;

        void OnLog(string message, string stackTrace, LogType type) => _log.Add(message);

        /// <summary>
        /// A fresh app run on the platform: the engine reset and the run-once statics the game keeps cleared.
        /// </summary>
        void Start(bool android)
        {
            TestRun.NewRun();
            // Any platform other than Android gives the off-Android case; LinuxPlayer serves as
            // that case.
            Engine.Platform = android ? RuntimePlatform.Android : RuntimePlatform.LinuxPlayer;
            // Cleared last, so messages written by the reset do not count towards the run that
            // follows.
            _log.Clear();
        }

        [Fact]
        public void GalrotorAdsLoadAndShowThroughTheActivity_OnAndroidOnly()
        {
            bool rewarded = false, closed = false, interClosed = false;
            Start(android: false);
            GlobalAds.Init(new GalrotorGlobalAdsDefauld());
            Engine.Run(1);
            GlobalAds.ShowRewardOrInterAd(null, () => rewarded = true, () => closed = true);
            Engine.Run(1);
            // Off Android, neither the reward flag nor either callback is ever set, and the reward
            // ad never reports loaded.
            Assert.False(GlobalAds.IsRewardAdLoaded || rewarded || closed);
            Assert.DoesNotContain(_log, l => l.StartsWith("ANDROID"));

            Start(android: true);
            // Written before Init, so the saved value is already in place when the controller
            // starts.
            PlayerPrefs.SetInt("IS_FIRST_START", 0);
            GlobalAds.Init(new GalrotorGlobalAdsDefauld());
            // RunUntil gives false if the condition is still unmet after 5. Both ad kinds must
            // report loaded within that span.
            Assert.True(Engine.RunUntil(() => GlobalAds.IsRewardAdLoaded && GlobalAds.IsInterstitialAdLoaded, 5));
            Assert.Contains("ANDROID: showBanner(shown)", _log);
            Assert.Equal(AdsSystem.AdsRequestType.ADMOB_FACEBOOK, AdsSystem.Ads.RequestType);

            GlobalAds.ShowRewardOrInterAd(null, () => rewarded = true, () => closed = true);
            // On Android, a single reward-or-interstitial request must reach both its reward
            // callback and its close callback.
            Assert.True(Engine.RunUntil(() => rewarded && closed, 5));
            GlobalAds.ShowInterstitialAd(null, () => interClosed = true);
            Assert.True(Engine.RunUntil(() => interClosed, 5));
            // Engine.Exceptions collects anything thrown during frames. Empty means none of the
            // Android calls threw.
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void GameStartsWithTheNativeLogger_OnAndroidOnly_AndTheTrustCheckRefuses()
        {
            // Runs the same script twice. Each assertion compares against the android flag, so one
            // line states both the Android and the off-Android outcome.
            foreach (var android in new[] { false, true })
            {
                Start(android);
                Scenes.Start("AppPreLoading");
                Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<GameManager>() != null, 10));
                GameAnalytics.GameLog.LogLevelEvent("PASSLEVEL", 2);
                RateUsLogger.LogEvent("RATE_5_STARS");
                for (int i = 0; i < 2; i++) Debug.LogError("native crash");
                bool? loaded = null;
                GlobalAds.RequestInterstitialAd(r => loaded = r);
                Engine.Run(1);

                // On both platforms, the interstitial request has not called back after one
                // second.
                Assert.Null(loaded);
                Assert.Equal(android ? "android-admob_inter" : "unexpected_platform", AdsSystem.AdsConfig.AdMob.CurrentInterstitialID);
                Assert.Equal(android, _log.Any(l => l.StartsWith("ANDROID: Logger.logSessionEvent(")));
                Assert.Equal(android, _log.Contains("ANDROID: Logger.logLevelEvent(2, PASSLEVEL)"));
                Assert.Equal(android, _log.Contains("ANDROID: Logger.logGameEvent(RATE_5_STARS)"));
                Assert.Equal(android ? 1 : 0, _log.Count(l => l == "ANDROID: Logger.logUnityCrash(ERROR, native crash)"));
                Assert.Equal(android, _log.Contains("ANDROID: isClientTrust(activity)"));
            }
        }

        [Fact]
        public void RateUsOpensOnTheSecondStagePass_OnAndroidOnly()
        {
            foreach (var android in new[] { false, true })
            {
                Start(android);
                Scenes.Register();
                // The popup counts as shown once a RateUIController exists in the scene.
                bool Shown() => UnityEngine.Object.FindObjectOfType<RateUIController>() != null;

                RateUS.NextCountToRate();
                Engine.Step();
                Assert.False(Shown());
                // The first call never shows the popup. The second shows it on Android only, one
                // step after the call.
                RateUS.NextCountToRate();
                Engine.Step();
                Assert.Equal(android, Shown());
            }
            // Five stars open the Android store page.
            Assert.True(Engine.Click("RateBtn"));
            // The loop ends on Android, so the popup from its last pass is the one whose button is
            // clicked here.
            Assert.Equal("market://details?id=" + Application.identifier, Application.lastOpenedURL);
        }

        [Fact]
        public void DialogButtonsReachTheirCallbacks_AndTheToastShows_OnAndroidOnly()
        {
            int yes = 0, no = 0;
            Start(android: false);
            PopupDialog.Show("Quit?", () => yes++, () => no++);
            AndroidNativePopup.ShowAndroidToast("Saved");
            Engine.Step();
            // Off Android, no dialog button exists, so the click finds nothing and returns false.
            Assert.False(Engine.Click("OnPositiveBtnClick"));
            // Off Android, the toast request writes an error line instead of a toast.
            Assert.Contains(_log, l => l.StartsWith("ShowAndroidToastError"));

            Start(android: true);
            PopupDialog.Show("Quit?", () => yes++, () => no++);
            Engine.Step();
            Assert.True(Engine.Click("OnPositiveBtnClick"));
            Engine.Step();
            PopupDialog.Show("Really quit?", () => yes += 10, () => no++);
            Engine.Step();
            Assert.True(Engine.Click("OnNegativeBtnClick"));
            // The result (1, 1) comes from the first dialog's positive button and the second
            // dialog's negative button. It also shows that the second dialog's += 10 callback
            // never ran.
            Assert.Equal((1, 1), (yes, no));

            // The toast is made on the UI thread, a frame later.
            AndroidNativePopup.ShowAndroidToast("Saved");
            // Called in the same frame as the toast request. The Step that follows lets both
            // Android lines appear.
            PopupDialog.CloseApp();
            Engine.Step();
            Assert.Contains("ANDROID: Toast: Saved", _log);
            Assert.Contains("ANDROID: close(activity)", _log);
        }
    }
}
