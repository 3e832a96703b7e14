using System.Net;
using System.Reflection;
using AdsSystem;
using CrossPromoSystem;
using PurchasingSystem;
using RateUsSystem;
using Server;
using SessionSystem;
using SydaRo;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// Shared by the game's tests: starts a scene of example/ (Scenes) on fresh state and reads the game's parts.
public static class TestRun
{
    public static readonly List<string> log = new List<string>();

    static TestRun() => Application.logMessageReceived += (text, stack, type) => log.Add(text);

    // One proxy object for the run: the engine's WWW keeps the proxy of its first request.
    static readonly WebProxy proxy = new WebProxy();

    // Starts the local promo/levels server and points the game's web requests at it; gives its port.
    public static int Serve(LocalServer server)
    {
        var port = server.Start(0);
        proxy.Address = new Uri("http://127.0.0.1:" + port);
        HttpClient.DefaultProxy = WebRequest.DefaultWebProxy = proxy;
        return port;
    }

    // A new process of the game on a device whose PlayerPrefs and files live in dir (a fresh folder
    // by default): the engine starts over and so does the run-once static state the game keeps.
    public static void NewRun(string dir = null)
    {
        Engine.Reset();
        Engine.PersistentDataPath = dir ?? Directory.CreateTempSubdirectory("game").FullName;
        const BindingFlags statics = BindingFlags.Static | BindingFlags.NonPublic;
        // Engine.Reset destroyed the singletons, whose OnDestroy marks the app as quitting.
        foreach (var t in new[] { typeof(ApplicationStates), typeof(TimeScaler), typeof(Purchaser), typeof(UnityErrorTracker) })
        {
            var singleton = typeof(CrossSceneSingelton<>).MakeGenericType(t);
            singleton.GetField("applicationIsQuitting", statics).SetValue(null, false);
            singleton.GetField("_instance", statics).SetValue(null, null);
        }
        foreach (var t in new[] { typeof(CrossPromo), typeof(SessionContoller) })
            foreach (var field in t.GetFields(statics))
                field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
        SessionContoller.NumberDay = 1;
        foreach (var (t, name, value) in new (Type, string, object)[] { (typeof(Ads), "_inited", false), (typeof(Galrotor), "_inited", false), (typeof(AdManagerGalrotor), "_inited", false),
            (typeof(RateUS), "_count", 0), (typeof(RateUS), "_showedOnce", false), (typeof(GameManager), "s_timeToInter", 0) })
            t.GetField(name, statics).SetValue(null, value);
        Ads.RequestType = AdsRequestType.FACEBOOK_ADMOB;
    }

    // Starts a scene of the game on fresh PlayerPrefs; the Game scene's GameManager gets the car budget `cars`.
    public static void Start(string scene = "Game", int level = 0, int cars = 40, int car = 0, int audio = 1)
    {
        NewRun();
        PlayerPrefs.SetInt("Level", level);
        PlayerPrefs.SetInt("Car", car);
        PlayerPrefs.SetInt("Audio", audio);
        log.Clear();
        Scenes.Register();
        Engine.RegisterScene("Game", () => { Scenes.GameScene(); Object.FindObjectOfType<GameManager>().maxCards = cars; });
        SceneManager.LoadScene(scene);
        Engine.Step();
    }

    public static GameManager Game => GameManager.Instance;
    public static GameLevel Level => LevelSettings.Instance.lastGameObject;
    public static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
    public static string Text(string name) => Field<Text>(Game, name).text;
    public static Train[] Trains => Object.FindObjectsOfType<Train>();
    public static TracksMovement[] Cars => Object.FindObjectsOfType<TracksMovement>().Where(c => c.track != null).ToArray();

    // The angle of t around the level's middle, 0 at +z (far side), 180 where the cars cross the ring.
    public static float Angle(Transform t)
    {
        var d = t.position - Level.middlePos.position;
        return (Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg + 360) % 360;
    }

    public static float Delta(float a, float b) => ((a - b) % 360 + 540) % 360 - 180;

    // Runs until the first train's locomotive is at the angle, then clicks Play (the first car).
    public static void PlayWithTrainAt(float angle)
    {
        Assert.True(Engine.RunUntil(() => Math.Abs(Delta(Angle(Trains[0].transform), angle)) < 2, 60));
        Assert.True(Engine.Click("HideAndPlay"));
    }

    public static void Hold(float seconds)
    {
        Engine.SetMouseButton(true);
        Engine.Run(seconds);
        Engine.SetMouseButton(false);
        Engine.Step();
    }
}
