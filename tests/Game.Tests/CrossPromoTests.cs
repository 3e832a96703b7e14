using System.Net;
using System.Reflection;
using CrossPromoSystem;
using CrossPromoSystem.Log;
using GlobalAdsService;
using Server;
using SessionSystem;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class CrossPromoTests : IDisposable
{
    private static readonly WebProxy Proxy = new WebProxy();
    private readonly LocalServer _server = new LocalServer();
    private readonly string _dir = Directory.CreateTempSubdirectory("crosspromo").FullName;
    private readonly List<string> _log = new List<string>();

    public CrossPromoTests()
    {
        NewRun();
        // One proxy object for the run: the engine's WWW keeps the proxy of its first request.
        Proxy.Address = new Uri("http://127.0.0.1:" + _server.Start(0));
        HttpClient.DefaultProxy = WebRequest.DefaultWebProxy = Proxy;
        CrossPromoLogger.OnLogTypedEventWithAppName += Log;
    }

    public void Dispose()
    {
        CrossPromoLogger.OnLogTypedEventWithAppName -= Log;
        _server.Stop();
    }

    private void Log(string type, string @event, string app)
    {
        if (@event != "REQUEST")
            lock (_log) _log.Add(type + " " + @event + " " + app);
    }

    /// <summary>
    /// Requests called from the test, outside a frame, answer on a pool thread: wait for the
    /// callback, the last thing a load does.
    /// </summary>
    private static bool? Request(Action<Action<bool>> request)
    {
        bool? result = null;
        request(res => result = res);
        Assert.True(Engine.RunUntil(() => result != null, 600));
        return result;
    }

    /// <summary>
    /// The game started again on the same device: the engine and the static state start over,
    /// PlayerPrefs and files stay in _dir.
    /// </summary>
    private void NewRun()
    {
        Engine.Reset();
        Engine.PersistentDataPath = _dir;
        foreach (var field in typeof(CrossPromo).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
            field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
        var singleton = typeof(CrossSceneSingelton<ApplicationStates>);
        singleton.GetField("applicationIsQuitting", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        singleton.GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
    }

    [Fact]
    public void RequestAnswersFromBundledEntryThenServiceThenItsFileElseFails()
    {
        CrossPromo.Init();
        var request = new BaseCrossPromoRequestController();
        Assert.True(Request(request.RequestVideoInCut));
        Assert.True(Request(request.RequestInterstitial));
        Assert.True(Request(request.RequestVideoInCut));
        Assert.True(Request(request.RequestInterstitial));
        Assert.True(File.Exists(Path.Combine(_dir, "12adinfo.json")));

        // Service down: the next run answers from the saved list.
        _server.Stop();
        NewRun();
        CrossPromo.Init();
        Assert.True(Request(new BaseCrossPromoRequestController().RequestVideoInCut));

        // Neither service nor file: a failed load.
        File.Delete(Path.Combine(_dir, "12adinfo.json"));
        NewRun();
        CrossPromo.Init();
        Assert.False(Request(new BaseCrossPromoRequestController().RequestVideoInCut));
        Assert.False(CrossPromo.VideoIncutLoaded);

        Assert.Equal(new[]
        {
            "INCUT LOADED BlockRacer", "INTER LOADED SkyJumper", "INCUT LOADED BubbleFarm",
            "INTER LOADED TowerStack", "INCUT LOADED BubbleFarm", "INCUT FAILED_LOAD "
        }, _log);
    }

    [Fact]
    public void PrepareShowAndHideRaiseTheirEventsInOrder()
    {
        CrossPromo.Identifier = "com.example.bubblefarm";
        CrossPromo.Init();
        var request = new BaseCrossPromoRequestController();
        var show = new BaseCrossPromoShowController();
        var events = new List<string>();

        Request(request.RequestInterstitial);
        Assert.True(Request(request.RequestInterstitial));
        request.PrepareInterstitial(() => events.Add("prepared"));
        Assert.True(Engine.RunUntil(() => events.Count == 1, 600));
        Assert.Equal(64, new FileInfo(Path.Combine(_dir, "23ENBlockRacerBIG.mp4")).Length);

        show.ShowInterstitial(() => events.Add("shown"), () => events.Add("closed"));
        Assert.True(CrossPromo.InterstitiaIsShown);
        show.CloseInterstitial();
        show.CloseInterstitial();
        Assert.False(CrossPromo.InterstitiaIsShown);

        Assert.Equal(new[] { "prepared", "shown", "closed" }, events);
        Assert.Equal(new[] { "INTER LOADED SkyJumper", "INTER LOADED BlockRacer", "INTER SHOWED BlockRacer", "INTER HIDED BlockRacer" }, _log);
    }

    [Theory]
    [InlineData(typeof(CrossVideoInCutAndAds))]
    [InlineData(typeof(SplashCrossInter))]
    [InlineData(typeof(IronSourceAdAndIncutController))]
    public void StrategiesDriveTheInCutThroughTheBaseControllers(Type strategy)
    {
        GlobalAds.Init((IGlobalAdController)Activator.CreateInstance(strategy));
        Assert.True(GlobalAds.IsVideoInCutCrossPromoLoaded);
        if (strategy == typeof(SplashCrossInter))
        {
            // First start: the splash interstitial shows, and its close ends the first start.
            Assert.True(GlobalAds.IsInterstitialCrossPromoShown);
            GlobalAds.CloseInterstitialCrossPromo();
            Assert.Equal(0, PlayerPrefs.GetInt("IS_FIRST_START", 1));
        }

        // The next in-cut comes from the service, and its video is prepared.
        Assert.True(Request(GlobalAds.RequestVideoInCutCrossPromo));
        var video = Path.Combine(_dir, "12ENBubbleFarmSMALL.mp4");
        Assert.True(Engine.RunUntil(() => File.Exists(video) && new FileInfo(video).Length == 64, 600));

        var events = new List<string>();
        GlobalAds.ShowVideoInCutCrossPromo(() => events.Add("shown"), () => events.Add("closed"));
        Assert.True(GlobalAds.IsVideoInCutCrossPromoShown);
        GlobalAds.CloseVideoInCutCrossPromo();
        Assert.False(GlobalAds.IsVideoInCutCrossPromoShown);
        Assert.Equal(new[] { "shown", "closed" }, events);
    }
}
