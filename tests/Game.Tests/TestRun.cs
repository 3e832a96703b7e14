using System.Reflection;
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

    // Starts a scene of the game on fresh PlayerPrefs; the Game scene's GameManager gets the car budget `cars`.
    public static void Start(string scene = "Game", int level = 0, int cars = 40, int car = 0, int audio = 1)
    {
        Engine.Reset();
        Engine.PersistentDataPath = Directory.CreateTempSubdirectory("game").FullName;
        foreach (var t in new[] { typeof(CrossSceneSingelton<SessionSystem.ApplicationStates>), typeof(CrossSceneSingelton<TimeScaler>), typeof(CrossSceneSingelton<PurchasingSystem.Purchaser>) })
            t.GetField("applicationIsQuitting", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        // The ads facade inits once a process, and its ads died with the last engine session: start it anew.
        typeof(AdsSystem.Ads).GetField("_inited", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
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
