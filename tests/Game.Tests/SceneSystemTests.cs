/*
 * Exercises SceneController, SimpleSceneManager, a loading-screen progress bar and the two
 * singleton bases, on scenes that each hold one SceneMark. Loads and unloads appear as +name and
 * -name in the static SceneMark.Log, and the test loading screen writes its show, hide and
 * progress calls to the same log, so each test compares one ordered list. The log is static, so
 * the constructor and Do clear it before use.
 */
using SceneSystem;
using SceneSystem.UI;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Awake and OnDestroy record when a scene's marker object appears and when it goes.
/// </summary>
public class SceneMark : MonoBehaviour
{
    public static readonly List<string> Log = new List<string>();
    void Awake() => Log.Add("+" + name);
    void OnDestroy() => Log.Add("-" + name);
}

public class SceneProbe : SceneSingleton<SceneProbe> { }
public class CrossSceneProbe : CrossSceneSingelton<CrossSceneProbe> { }

public class SceneSystemTests
{
    /// <summary>
    /// Runs its callbacks at once and names Loading as its scene, which the controller loads and
    /// unloads around the requested work.
    /// </summary>
    private class Screen : ILoadingScreen
    {
        public ScenesName Scene => ScenesName.Loading;
        public void Show(Action callback = null) { SceneMark.Log.Add("show"); callback?.Invoke(); }
        public void Hide(Action callback = null) { SceneMark.Log.Add("hide"); callback?.Invoke(); }
        public void AddProgress(AsyncOperation progress) => SceneMark.Log.Add(progress == null ? "no progress" : "progress");
        public void ChangeProgress(ScenesName name) { }
    }

    public SceneSystemTests()
    {
        TestRun.NewRun();
        foreach (var name in new[] { "Loading", "Game", "Main", "MainMenu" })
            Engine.RegisterScene(name, () => new GameObject(name).AddComponent<SceneMark>());
        SceneController.Init(new ScenesLoader());
        SceneMark.Log.Clear();
    }

    private static bool Loaded(string scene) => UnityEngine.Object.FindObjectsOfType(typeof(SceneMark)).Any(mark => mark.name == scene);

    /// <summary>
    /// Passes a callback that logs "done" and waits for it. It then runs half a second more, so
    /// events after the callback, such as hiding the screen, are caught too.
    /// </summary>
    private static string[] Do(Action<Action> request)
    {
        SceneMark.Log.Clear();
        request(() => SceneMark.Log.Add("done"));
        Assert.True(Engine.RunUntil(() => SceneMark.Log.Contains("done")));
        Engine.Run(0.5f);
        return SceneMark.Log.ToArray();
    }

    [Fact]
    public void SceneControllerLoadsReloadsAndUnloadsWithoutAScreen()
    {
        Assert.Equal(new[] { "+Game", "done" }, Do(done => SceneController.LoadScene(ScenesName.Game, onLoadedCallback: done)));
        // Between the unload and the new load, the progress is the new load's.
        AsyncOperation reload = null;
        Assert.Equal(new[] { "-Game", "+Game", "done" }, Do(done =>
        {
            SceneController.ReLoadScene(ScenesName.Game, onLoadedCallback: done);
            Assert.True(Engine.RunUntil(() => !Loaded("Game")));
            reload = SimpleSceneManager.GetLoadingAsyncOperation(ScenesName.Game);
            Assert.Equal(reload.progress, SceneController.GetProgress(ScenesName.Game));
        }));
        // The callback comes only after that new load has finished.
        Assert.True(reload.isDone);
        Assert.Equal(new[] { "-Game", "done" }, Do(done => SceneController.UnLoadScene(ScenesName.Game, onLoadedCallback: done)));
        Assert.False(Loaded("Game"));
    }

    [Fact]
    public void SceneControllerLoadsAndReloadsBehindTheCallersLoadingScreen()
    {
        var screen = new Screen();
        // The loading scene loads and is shown before any work. On reload the old scene goes
        // before progress is tracked. "done" comes before hide, and the loading scene unloads
        // last.
        Assert.Equal(new[] { "+Loading", "show", "progress", "+Game", "done", "hide", "-Loading" },
            Do(done => SceneController.LoadScene(ScenesName.Game, screen, done)));
        Assert.Equal(new[] { "+Loading", "show", "-Game", "progress", "+Game", "done", "hide", "-Loading" },
            Do(done => SceneController.ReLoadScene(ScenesName.Game, screen, done)));
        Assert.True(Loaded("Game"));
        Assert.False(Loaded("Loading"));
    }

    [Fact]
    public void SimpleSceneManagerCallsBackPerSceneAndReportsProgressWhileLoading()
    {
        // Two additive loads, each calling back for its own scene.
        SimpleSceneManager.LoadAdditively("Main", () => SceneMark.Log.Add("main loaded"));
        SimpleSceneManager.LoadAdditively("MainMenu", () => SceneMark.Log.Add("menu loaded"));
        var operation = SimpleSceneManager.GetLoadingAsyncOperation(ScenesName.Main);
        // Straight after the call the load is still running, and the controller reports the same
        // progress.
        Assert.False(operation.isDone);
        Assert.True(operation.progress < 1);
        Assert.Equal(operation.progress, SceneController.GetProgress(ScenesName.Main));

        // A loading screen's bar follows the load by name and ends full.
        var bar = new GameObject("Bar").AddComponent<Slider>();
        bar.maxValue = 100;
        // The bar goes into the private _progressBar field, and progress is followed by scene
        // name.
        var ui = ComponentTests.Put<PreLoadingUIController>(new GameObject("PreLoading"), ("_progressBar", bar));
        ui.StartCoroutine(ui.ChangeProgress(ScenesName.Main));

        Engine.Run(0.5f);
        Assert.Equal(new[] { "+Main", "main loaded", "+MainMenu", "menu loaded" }, SceneMark.Log);
        Assert.True(operation.isDone);
        Assert.Equal(1, operation.progress);
        Assert.Equal(1, SceneController.GetProgress(ScenesName.Main));
        // At a progress of 1, the bar reaches its maxValue of 100.
        Assert.Equal(100, bar.value);
        bar.value = 5;
        Engine.Step();
        Assert.Equal(5, bar.value); // the bar's coroutine has ended

        // Unloading Main leaves MainMenu loaded.
        Assert.Equal(new[] { "-Main", "done" }, Do(done => SimpleSceneManager.Unload("Main", done)));
        Assert.True(Loaded("MainMenu"));
    }

    [Fact]
    public void SingletonsFindTheirInstanceOrMakeOne()
    {
        // An instance already in the scene is the one returned.
        var placed = new GameObject("placed").AddComponent<CrossSceneProbe>();
        Assert.Same(placed, CrossSceneProbe.Instance);
        // With none present, one is made on an object named after the type, and later reads return
        // that same one.
        var made = SceneProbe.Instance;
        Assert.Equal(typeof(SceneProbe).ToString(), made.name);
        Assert.Same(made, SceneProbe.Instance);
    }
}
