/*
 * Drives the cross-promo system against a LocalServer, with each test's run pointed at its own
 * temporary directory. Entries load from a bundled entry first, then from the service, and fall
 * back to a saved list file when the service is down. CrossPromoLogger events are collected as
 * "type event app" strings, which are the main thing asserted. Each step follows a fixed order:
 * CrossPromo.Init before any request, and loading before prepare, show and close. The results,
 * file names and log order are all checked.
 */
using CrossPromoSystem;
using CrossPromoSystem.Log;
using GlobalAdsService;
using Newtonsoft.Json.Linq;
using Server;
using SessionSystem;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class CrossPromoTests : IDisposable
{
    /// <summary>
    /// Both are per test, since xUnit builds a new instance for each test.
    /// </summary>
    private readonly LocalServer _server = new LocalServer();
    private readonly string _dir = Directory.CreateTempSubdirectory("crosspromo").FullName;
    private readonly List<string> _log = new List<string>();

    public CrossPromoTests()
    {
        // The run is reset with the test's directory before the server is attached. The logger is
        // hooked only after that.
        TestRun.NewRun(_dir);
        TestRun.Serve(_server);
        CrossPromoLogger.OnLogTypedEventWithAppName += Log;
    }

    public void Dispose()
    {
        CrossPromoLogger.OnLogTypedEventWithAppName -= Log;
        _server.Stop();
    }

    private void Log(string type, string @event, string app)
    {
        // REQUEST events are dropped, so the expected lists contain only loads, shows, hides and
        // failures. The lock is there because callbacks can arrive on a pool thread.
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
        // Fails the test unless the callback has fired within 600 of engine time, so the value
        // returned is never null.
        Assert.True(Engine.RunUntil(() => result != null, 600));
        return result;
    }

    [Fact]
    public void RequestAnswersFromBundledEntryThenServiceThenItsFileElseFails()
    {
        CrossPromo.Init();
        var request = new BaseCrossPromoRequestController();
        // The first in-cut and interstitial requests are answered from bundled entries. The
        // repeats go to the service, which also writes the list file checked below.
        Assert.True(Request(request.RequestVideoInCut));
        Assert.True(Request(request.RequestInterstitial));
        Assert.True(Request(request.RequestVideoInCut));
        Assert.True(Request(request.RequestInterstitial));
        Assert.True(File.Exists(Path.Combine(_dir, "12adinfo.json")));

        // Service down: the next run answers from the saved list.
        _server.Stop();
        // With the server stopped and a new run on the same directory, the request is answered
        // from the saved file. This gives BubbleFarm again.
        TestRun.NewRun(_dir);
        CrossPromo.Init();
        Assert.True(Request(new BaseCrossPromoRequestController().RequestVideoInCut));

        // Neither service nor file: a failed load.
        File.Delete(Path.Combine(_dir, "12adinfo.json"));
        TestRun.NewRun(_dir);
        CrossPromo.Init();
        // With no service and no file, the load fails. The logged failure has an empty app name,
        // hence the trailing space in the expected entry.
        Assert.False(Request(new BaseCrossPromoRequestController().RequestVideoInCut));
        Assert.False(CrossPromo.VideoIncutLoaded);

        Assert.Equal(new[]
        {
            "INCUT LOADED BlockRacer", "INTER LOADED SkyJumper", "INCUT LOADED BubbleFarm",
            "INTER LOADED TowerStack", "INCUT LOADED BubbleFarm", "INCUT FAILED_LOAD "
        }, _log);
    }

    [Fact]
    public void TheServicesFirstEntryOfTheRequestedTypeIsStoredAloneAndReadBackOffline()
    {
        // An interstitial entry first, two in-cut entries, and one entry without a type.
        JObject Entry(string id, string type, string name) => new JObject
        {
            ["id"] = id, ["type"] = type, ["name"] = name, ["appUrl"] = "https://play.google.com/store/apps/details?id=" + name,
            ["packageName"] = name, ["videoUrl"] = "http://promo.example/videos/" + name + ".mp4", ["callToAction"] = "Play", ["title"] = new JArray("Play " + name),
        };
        // Typed BIG, SMALL, SMALL, then one entry without a type, in that order.
        var list = new JObject { ["EN"] = new JObject { ["promo"] = new JArray(Entry("7", "BIG", "TowerStack"), Entry("8", "SMALL", "BubbleFarm"),
            Entry("9", "SMALL", "BlockRacer"), new JObject { ["id"] = "10", ["name"] = "Untyped" }) } };
        _server.PromoFile = Path.Combine(_dir, "list.json");
        File.WriteAllText(_server.PromoFile, list.ToString());
        CrossPromo.Init();
        var request = new BaseCrossPromoRequestController();
        Assert.True(Request(request.RequestVideoInCut));
        // The first request is answered from the bundled entry. The second reaches this list and
        // takes BubbleFarm, the first SMALL entry.
        Assert.True(Request(request.RequestVideoInCut));
        var saved = JObject.Parse(File.ReadAllText(Path.Combine(_dir, "8adinfo.json")));
        // The saved file keeps all four entries, in the service's order.
        Assert.Equal(new[] { "TowerStack", "BubbleFarm", "BlockRacer", "Untyped" }, saved["EN"]["promo"].Select(e => (string)e["name"]));

        _server.Stop();
        TestRun.NewRun(_dir);
        CrossPromo.Init();
        Assert.True(Request(new BaseCrossPromoRequestController().RequestVideoInCut));
        Assert.Equal("INCUT LOADED BubbleFarm", _log.Last());
    }

    [Fact]
    public void PrepareShowAndHideRaiseTheirEventsInOrder()
    {
        CrossPromo.Identifier = "com.example.bubblefarm";
        CrossPromo.Init();
        var request = new BaseCrossPromoRequestController();
        var show = new BaseCrossPromoShowController();
        var events = new List<string>();

        // The first request's result is not checked. The second loads BlockRacer from the service.
        Request(request.RequestInterstitial);
        Assert.True(Request(request.RequestInterstitial));
        request.PrepareInterstitial(() => events.Add("prepared"));
        Assert.True(Engine.RunUntil(() => events.Count == 1, 600));
        // The prepared video is written to the run directory at its full 64 bytes.
        Assert.Equal(64, new FileInfo(Path.Combine(_dir, "23ENBlockRacerBIG.mp4")).Length);

        show.ShowInterstitial(() => events.Add("shown"), () => events.Add("closed"));
        Assert.True(CrossPromo.InterstitiaIsShown);
        show.CloseInterstitial();
        // The second close adds no further "closed" event and no further HIDED log entry.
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
        // The strategy is built through its parameterless constructor. Init alone must leave an
        // in-cut loaded.
        GlobalAds.Init((IGlobalAdController)Activator.CreateInstance(strategy));
        Assert.True(GlobalAds.IsVideoInCutCrossPromoLoaded);
        if (strategy == typeof(SplashCrossInter))
        {
            // First start: the splash interstitial shows, and its close ends the first start.
            Assert.True(GlobalAds.IsInterstitialCrossPromoShown);
            GlobalAds.CloseInterstitialCrossPromo();
            // Closing the splash interstitial writes IS_FIRST_START as 0.
            Assert.Equal(0, PlayerPrefs.GetInt("IS_FIRST_START", 1));
        }

        // The next in-cut comes from the service, and its video is prepared.
        Assert.True(Request(GlobalAds.RequestVideoInCutCrossPromo));
        var video = Path.Combine(_dir, "12ENBubbleFarmSMALL.mp4");
        // The in-cut's video must finish downloading to its full 64 bytes.
        Assert.True(Engine.RunUntil(() => File.Exists(video) && new FileInfo(video).Length == 64, 600));

        var events = new List<string>();
        GlobalAds.ShowVideoInCutCrossPromo(() => events.Add("shown"), () => events.Add("closed"));
        Assert.True(GlobalAds.IsVideoInCutCrossPromoShown);
        GlobalAds.CloseVideoInCutCrossPromo();
        Assert.False(GlobalAds.IsVideoInCutCrossPromoShown);
        Assert.Equal(new[] { "shown", "closed" }, events);
    }

    [Fact]
    public void TestAdScreenKeepsTheTypedIdentifier_RequestsShowsAndHides_AndRestarts()
    {
        Scenes.Start("TestAd");
        Assert.True(Engine.RunUntil(() => CrossPromo.VideoIncutLoaded, 600));
        Assert.True(Engine.Type("Identifier", "com.example.bubblefarm"));
        Assert.True(Engine.Click("ShowVideo"));
        Assert.True(CrossPromo.VideoIncutIsShown);
        Assert.True(Engine.Click("HideVideo"));
        Assert.False(CrossPromo.VideoIncutIsShown);

        var screen = UnityEngine.Object.FindObjectOfType<TestAd>();
        Assert.True(Engine.Click("RestartScene"));
        Engine.Step();
        // The click reloads the scene, so the old screen is destroyed after one step.
        Assert.True(screen == null);
        // Both the new screen's input field and CrossPromo.Identifier keep the identifier typed
        // before the restart.
        Assert.Equal("com.example.bubblefarm", UnityEngine.Object.FindObjectOfType<TestAd>().InputField.text);
        Assert.Equal("com.example.bubblefarm", CrossPromo.Identifier);

        // The first press loads the bundled entry at once, before its handler is attached; the
        // second shows the service's entry once loaded. The restarted screen's in-cut is prepared.
        Assert.True(Engine.Click("ShowInter"));
        Assert.True(Engine.Click("ShowInter"));
        Assert.True(Engine.RunUntil(() => CrossPromo.InterstitiaIsShown, 600));
        Assert.True(Engine.Click("HideInter"));
        Assert.False(CrossPromo.InterstitiaIsShown);
        // The kept identifier reached the service, which offers this app another game's in-cut.
        var video = Path.Combine(_dir, "23ENTowerStackSMALL.mp4");
        Assert.True(Engine.RunUntil(() => File.Exists(video) && new FileInfo(video).Length == 64, 600));
        // The restarted in-cut's download and the interstitial's race: each keeps its own order.
        var log = _log.Distinct().ToList();
        Assert.Equal(new[] { "INCUT LOADED BlockRacer", "INCUT SHOWED BlockRacer", "INCUT HIDED BlockRacer" }, log.Take(3));
        Assert.Equal(new[] { "INCUT LOADED TowerStack" }, log.Skip(3).Where(e => e.StartsWith("INCUT")));
        Assert.Equal(new[] { "INTER LOADED SkyJumper", "INTER LOADED BlockRacer", "INTER SHOWED BlockRacer", "INTER HIDED BlockRacer" },
            log.Skip(3).Where(e => e.StartsWith("INTER")));
    }
}
