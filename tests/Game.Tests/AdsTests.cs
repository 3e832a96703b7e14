/*
 * xUnit tests that drive the ad code through GlobalAds and Ads, advancing simulated time with
 * Engine.Run, RunUntil and Step, and judging the outcome from ad log events, callback flags and
 * loaded state. xUnit builds a new instance per test, so the constructor calls TestRun.NewRun and
 * subscribes three AdsLogger handlers that flatten each event into a "SOURCE TYPE EVENT" string in
 * Log. Dispose unsubscribes them and then fails the test if the engine recorded any exception. The
 * splash and disable-ads tests set or delete PlayerPrefs keys before Init to choose between a
 * first and a later start.
 */
using AdsSystem;
using GlobalAdsService;
using SessionSystem;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class AdsTests : IDisposable
{
    /// <summary>
    /// Entries look like "FB INTER SHOW"; an error is appended after the event and the placement id
    /// is dropped, so entries from all three events compare alike.
    /// </summary>
    private readonly List<string> Log = new();

    public AdsTests()
    {
        TestRun.NewRun();
        AdsLogger.OnLogEvent += Logged;
        AdsLogger.OnLogEventWithPlacement += LoggedWithPlacement;
        AdsLogger.OnLogEventWithErrorAndPlacement += LoggedWithError;
    }

    public void Dispose()
    {
        AdsLogger.OnLogEvent -= Logged;
        AdsLogger.OnLogEventWithPlacement -= LoggedWithPlacement;
        AdsLogger.OnLogEventWithErrorAndPlacement -= LoggedWithError;
        // Runs after the test body, so an exception thrown inside engine callbacks fails the test
        // even when every assertion passed.
        Assert.Empty(Engine.Exceptions);
    }

    private void Logged(string source, string type, string @event) => Log.Add($"{source} {type} {@event}");
    private void LoggedWithPlacement(string source, string type, string @event, string id) => Logged(source, type, @event);
    /// <summary>
    /// A FAILED event with error "No fill" becomes e.g. "ADMOB INTER FAILED No fill", the form the
    /// splash and request-order tests look for.
    /// </summary>
    private void LoggedWithError(string source, string type, string @event, string error, string id) => Logged(source, type, $"{@event} {error}");

    /// <summary>
    /// Matches a banner show from any network, but only among entries since the last Log.Clear.
    /// </summary>
    private bool BannerShown() => Log.Any(l => l.EndsWith("BANNER SHOW"));

    [Theory]
    [InlineData(typeof(CrossVideoInCutAndAds))]
    [InlineData(typeof(SplashCrossInter))]
    public void Strategy_Init_ShowsTheBannerAndLoadsInterstitialAndRewarded(Type strategy)
    {
        // Storing 0 marks a later start, while the splash test below deletes the key to get a
        // first start.
        PlayerPrefs.SetInt("IS_FIRST_START", 0);
        GlobalAds.Init((IGlobalAdController)Activator.CreateInstance(strategy));
        // Assert.True fails the test when RunUntil gives false for the condition.
        Assert.True(Engine.RunUntil(() => GlobalAds.IsInterstitialAdLoaded && GlobalAds.IsRewardAdLoaded && BannerShown()));
    }

    [Fact]
    public void DefaultStrategy_ShowsAdsWithTheirCallbacks_AndRequestsTheNext()
    {
        GlobalAds.Init(new DefauldGlobalAdController());
        Assert.True(Engine.RunUntil(() => GlobalAds.IsInterstitialAdLoaded && GlobalAds.IsRewardAdLoaded && BannerShown()));
        Assert.Equal(AD_SOURCE.FB, GlobalAds.CurrentInterstitialSource);
        // Cleared so that Take(3) below sees only the entries caused by the show.
        Log.Clear();

        bool shown = false, closed = false;
        GlobalAds.ShowInterstitialAd(() => shown = true, () => closed = true);
        // Checked without running any time: the shown callback is expected during the call itself,
        // while closed needs simulated time.
        Assert.True(shown);
        // The banner of the network about to show a full-screen ad is requested again first.
        Assert.Equal(new[] { "FB BANNER CLOSED", "FB BANNER REQUEST", "FB INTER SHOW" }, Log.Take(3));
        Assert.True(Engine.RunUntil(() => closed));
        Assert.True(Engine.RunUntil(() => GlobalAds.IsInterstitialAdLoaded));

        bool rewarded = false, notRewarded = false;
        GlobalAds.ShowRewardAd(null, () => rewarded = true, () => notRewarded = true);
        Assert.True(Engine.RunUntil(() => rewarded));
        Assert.False(notRewarded);

        // The next rewarded is still loading: the interstitial stands in and its close counts as rewarded.
        Assert.False(GlobalAds.IsRewardAdLoaded);
        bool continued = false;
        GlobalAds.ShowRewardOrInterAd(null, () => continued = true, null);
        // Continued is the second argument, so the test expects the interstitial's close to take
        // the rewarded path.
        Assert.True(Engine.RunUntil(() => continued));

        // Requests through GlobalAds pass the client trust check first, which refuses off Android.
        bool? answer = null;
        GlobalAds.RequestRewardAd(r => answer = r);
        // Half a second of running with no answer means the callback was never called, not even
        // with false.
        Engine.Run(0.5f);
        Assert.Null(answer);
    }

    [Fact]
    public void SplashCrossInter_FirstStart_ShowsTheBannerOnlyAfterTheCrossInterstitialCloses()
    {
        // No key means a first start, which opens the cross-promo interstitial before anything
        // else.
        PlayerPrefs.DeleteKey("IS_FIRST_START");
        GlobalAds.Init(new SplashCrossInter());
        Assert.True(Engine.RunUntil(() => GlobalAds.IsInterstitialCrossPromoShown));
        // Running on while the cross promo stays open shows that the banner is held back, not
        // merely late.
        Engine.Run(0.5f);
        Assert.False(BannerShown());

        GlobalAds.CloseInterstitialCrossPromo();
        Assert.True(Engine.RunUntil(BannerShown));
        // After the first start the key is stored as 0, so the next start is not a first one.
        Assert.Equal(0, PlayerPrefs.GetInt("IS_FIRST_START"));
    }

    [Theory]
    [InlineData(true, true, false, true)]   // first start: 96 hours of splashes begin
    [InlineData(false, true, false, false)] // the 96 hours are over
    [InlineData(false, false, true, false)] // a splash showed less than 15 minutes ago
    [InlineData(false, false, false, true)]  // within the 96 hours and past the 15 minutes
    public void SplashAdInter_DateTrackersDecideTheSplash(bool firstStart, bool daysOver, bool reloadPending, bool splashTried)
    {
        // Built before Init so that its two trackers can be set before the strategy reads them.
        var splash = new SplashAdInter();
        if (firstStart) PlayerPrefs.DeleteKey("IS_FIRST_START"); else PlayerPrefs.SetInt("IS_FIRST_START", 0);
        // An end one hour in the past means the 96 hours are over; one hour ahead means they still
        // run.
        splash.DayTracker.SetEndTime(DateTime.Now.AddHours(daysOver ? -1 : 1));
        // A reload wait ending 15 minutes ahead is still pending; one ending a minute ago has
        // passed.
        splash.ReloadAppTracker.SetEndTime(DateTime.Now.AddMinutes(reloadPending ? 15 : -1));

        GlobalAds.Init(splash);
        Engine.Run(0.5f);

        // Off Android the splash placement is empty, so the AdMob splash request gets no fill.
        Assert.Equal(splashTried, Log.Contains("ADMOB INTER FAILED No fill"));
        Assert.False(splash.WillShowInter);
        // Worked through the rows: only the second row (not tried, not pending) expects true, so a
        // tried splash is expected to leave the tracker not ended even though its end was set a
        // minute in the past.
        Assert.Equal(!splashTried && !reloadPending, splash.ReloadAppTracker.TimeEnded);
        // The first start is expected to overwrite the one-hour end set above with one about 96
        // hours ahead, checked against 95 hours.
        if (firstStart) Assert.True(splash.DayTracker.EndTime > DateTime.Now.AddHours(95));
    }

    [Theory]
    [InlineData(typeof(IronSourceAdAndIncutController), false, false, true)]
    [InlineData(typeof(EmptyGlobalAdsController), null, null, false)]
    public void PlaceholderStrategies_AnswerWithoutAds(Type strategy, bool? rewardAnswer, bool? interAnswer, bool adsEnable)
    {
        GlobalAds.Init((IGlobalAdController)Activator.CreateInstance(strategy));
        // The ironSource strategy keeps ads enabled while the empty one reports them disabled.
        Assert.Equal(adsEnable, GlobalAds.AdsEnable);
        // The ironSource rewarded placeholder cannot show, so it never answers loaded.
        bool? ironSourceReward = null;
        new IronSourceReward().Request("", r => ironSourceReward = r);
        // Checked without running time, so the placeholder must answer false during the call.
        Assert.False(ironSourceReward);
        bool? reward = null, inter = null;
        bool called = false;
        GlobalAds.RequestRewardAd(r => reward = r);
        GlobalAds.RequestInterstitialAd(r => inter = r);
        // Any of the five callbacks sets called; none may fire, since neither strategy has an ad
        // to show.
        GlobalAds.ShowRewardAd(() => called = true, () => called = true, () => called = true);
        GlobalAds.ShowInterstitialAd(() => called = true, () => called = true);
        Engine.Run(0.5f);

        // With the ironSource strategy both requests answer false, while with the empty strategy
        // neither answers, so both stay null.
        Assert.Equal(rewardAnswer, reward);
        Assert.Equal(interAnswer, inter);
        Assert.False(called || GlobalAds.IsRewardAdLoaded || GlobalAds.IsInterstitialAdLoaded);
    }

    [Theory]
    [InlineData(AdsRequestType.FACEBOOK_ADMOB, "FB ADMOB")]
    [InlineData(AdsRequestType.ADMOB_FACEBOOK, "ADMOB FB")]
    [InlineData(AdsRequestType.FACEBOOK, "FB")]
    [InlineData(AdsRequestType.ADMOB, "ADMOB")]
    [InlineData(AdsRequestType.RANDOM, "ADMOB FB")] // the stored main network, AdMob, goes first
    [InlineData(AdsRequestType.RANDOM, "FB", "UNITY")] // Unity has no controller: its Facebook fallback serves
    public void RequestType_OrdersTheNetworks_AndAFailedFirstFallsBackToTheSecond(AdsRequestType type, string order, string main = "ADMOB")
    {
        // The row names the expected order of interstitial requests; for the last row the stored
        // main network is UNITY and only Facebook is requested.
        var networks = order.Split(' ');
        // The first network's iOS interstitial ID is emptied below so that its request gets no
        // fill; the finally block puts it back for later tests.
        var first = networks[0] == "FB" ? AdsConfig.Facebook : AdsConfig.AdMob;
        var id = first.InterstitialPlatformID.IosId;
        Ads.Init();
        // iPhone is set so that the emptied iOS ID is the one requested.
        Engine.Platform = RuntimePlatform.IPhonePlayer;
        first.InterstitialPlatformID.IosId = "";
        PlayerPrefs.SetString("MainAd", main);
        try
        {
            Ads.RequestType = type;
            Ads.RequestBanner();
            var answers = new List<bool>();
            // answers.Add keeps every answer, so a second answer would show up as an extra
            // element.
            Ads.RequestInterstitial(answers.Add);
            Assert.True(Engine.RunUntil(() => answers.Count > 0));
            // A further 0.2 seconds catches any late answer from the fallback.
            Engine.Run(0.2f);

            Assert.Equal(networks, Log.Where(l => l.EndsWith("INTER REQUEST")).Select(l => l.Split(' ')[0]));
            Assert.Contains($"{networks[0]} INTER FAILED No fill", Log);
            // The caller hears only the last network's answer.
            Assert.Equal(new[] { networks.Length == 2 }, answers);
            // With two networks the second fills, so the interstitial is loaded; with one, the
            // failed first leaves nothing loaded.
            Assert.Equal(networks.Length == 2, Ads.IsInterstitialLoaded);
            // The current controller is expected to be the last network tried, whether it filled
            // or not.
            Assert.Equal(networks[^1], Ads.CurrentInterstitialController.Source.ToString());
            if (networks.Length == 2)
            {
                bool closed = false;
                Ads.ShowInterstitial(null, () => closed = true);
                Assert.True(Engine.RunUntil(() => closed));
                // The impression has to come from the fallback network that filled.
                Assert.Contains($"{networks[1]} INTER IMPRESSION", Log);
            }
        }
        finally
        {
            first.InterstitialPlatformID.IosId = id;
        }
    }

    [Fact]
    public void DisableAds_SwapsInPlaceholdersButKeepsRewarded_AndStaysSoAfterARestart()
    {
        GlobalAds.Init(new DefauldGlobalAdController());
        Assert.True(GlobalAds.AdsEnable);
        GlobalAds.AdsEnable = false;
        Assert.False(GlobalAds.AdsEnable);
        // Disabling swaps placeholder banners and interstitials into both networks but keeps their
        // real rewarded controllers.
        Assert.IsType<AdDisableBanner>(Ads.Facebook.Banner);
        Assert.IsType<AdDisableInterstitial>(Ads.AdMob.Interstitial);
        Assert.IsType<AdMobReward>(Ads.AdMob.Reward);
        bool? answer = null;
        Ads.RequestInterstitial(r => answer = r);
        // The placeholder answers false during the call, without any time run.
        Assert.False(answer);

        // Reusing the persistent data path keeps the PlayerPrefs.json written there, so the new
        // run acts as a restart with the disabled state saved.
        TestRun.NewRun(Engine.PersistentDataPath);
        GlobalAds.Init(new DefauldGlobalAdController());
        Assert.True(Ads.AdsDisabled);
        Assert.IsType<AdDisableInterstitial>(Ads.Facebook.Interstitial);
        Assert.IsType<AdDisableBanner>(Ads.AdMob.Banner);
        Assert.IsType<FacebookRewarded>(Ads.Facebook.Reward);

        GlobalAds.AdsEnable = true;
        // Re-enabling puts the real interstitial back at once, before any restart.
        Assert.IsType<FacebookInterstitial>(Ads.Facebook.Interstitial);
        TestRun.NewRun(Engine.PersistentDataPath);
        GlobalAds.Init(new DefauldGlobalAdController());
        Assert.False(Ads.AdsDisabled);
        Assert.IsType<AdMobInterstitial>(Ads.AdMob.Interstitial);
        Assert.IsType<FacebookBanner>(Ads.Facebook.Banner);
        Assert.True(Engine.RunUntil(() => GlobalAds.IsInterstitialAdLoaded && BannerShown()));
    }

    [Fact]
    public void FacebookRewardedGrantsTheRewardWithItsDataOnlyWhenWatchedToTheEnd()
    {
        Ads.Init();
        void Load()
        {
            bool loaded = false;
            Ads.RequestRewarded(r => loaded = r);
            Assert.True(Engine.RunUntil(() => loaded));
        }
        Load();
        bool watched = false, closed = false;
        Ads.ShowRewarded(null, () => closed = true, () => watched = true);
        Assert.True(Engine.RunUntil(() => watched));
        Assert.False(closed);
        Assert.Contains(TestRun.log, l => l.StartsWith("AudienceNetwork: reward granted") && l.EndsWith(" to USER_ID in REWARD_ID"));

        // Closed by the player after its impression, before the end: no reward.
        Load();
        watched = false;
        Ads.ShowRewarded(null, () => closed = true, () => watched = true);
        // TestRun.Field fetches the ad object held by FacebookRewarded.Instance so that the test
        // can fire its callbacks by hand.
        var ad = TestRun.Field<AudienceNetwork.RewardedVideoAd>(FacebookRewarded.Instance, "rewardedVideoAd");
        ad.RewardedVideoAdWillLogImpression();
        // An impression followed by a close, with no completion in between, stands for a video
        // left before its end.
        ad.RewardedVideoAdDidClose();
        Engine.Run(0.2f);
        Assert.True(closed);
        Assert.False(watched);
    }

    [Fact]
    public void TestScreenShowsEachAdThroughItsButtons_ShowButtonsGreyWhileLoaded()
    {
        Scenes.Start("Test");
        var test = UnityEngine.Object.FindObjectOfType<Test>();
        var grey = new Color(.5f, .5f, .5f, 1);
        // Colours of the two show buttons' images, rewarded first.
        Color[] Shows() => new[] { test._showReward.image.color, test._showInterstitial.image.color };
        Assert.True(Engine.RunUntil(() => GlobalAds.IsRewardAdLoaded && GlobalAds.IsInterstitialAdLoaded && BannerShown()));
        // One more frame, so that the buttons reflect the loads that have just finished.
        Engine.Step();
        Assert.All(Shows(), c => Assert.Equal(grey, c));

        // Off Android the client trust check drops the load buttons' requests.
        Log.Clear();
        foreach (var load in new[] { "LoadReward", "LoadBanner", "LoadInterstitial" })
            Assert.True(Engine.Click(load));
        Engine.Run(0.5f);
        Assert.Empty(Log);

        // A banner loaded but not shown, for the show button.
        GlobalAds.HideBannerAd();
        Ads.RequestBanner();
        Assert.True(Engine.RunUntil(() => Log.Contains("FB BANNER LOADED")));
        foreach (var show in new[] { "ShowBanner", "ShowRewarded", "ShowInterstitial" })
            Assert.True(Engine.Click(show));
        // The SHOW entries must arrive in click order, one per button.
        Assert.Equal(new[] { "FB BANNER SHOW", "FB REWARDED SHOW", "FB INTER SHOW" }, Log.Where(l => l.EndsWith(" SHOW")));
        // While the ads are shown nothing is loaded, so both buttons turn white before the
        // replacements load.
        Assert.True(Engine.RunUntil(() => Shows().All(c => c == Color.white)));
        // Closed ads are replaced, and the buttons grey again.
        Assert.True(Engine.RunUntil(() => Shows().All(c => c == grey)));
    }
}
