/*
 * Runs the game with a local server and checks what NonForcedGetRemote leaves in
 * LevelSettings.Instance.levels. With a served file, the served list is in place; on a failed
 * request, the local list stays and an ERROR: line is logged; with no network, the game starts at
 * once. The constructor starts the game and the serving, and Dispose stops the server.
 */
using CrossRoad;
using Newtonsoft.Json.Linq;
using Server;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;
using static TestRun;
using Object = UnityEngine.Object;

// CrossRoad.PM downloads the level list from its remote config URL into LevelSettings.
public class RemoteConfigTests : IDisposable
{
    private readonly LocalServer _server = new LocalServer();

    public RemoteConfigTests()
    {
        Start();
        Serve(_server);
    }

    public void Dispose() => _server.Stop();

    private static PM NewPM(Action onDownloaded)
    {
        var pm = new GameObject("PM").AddComponent<PM>();
        pm.onRemoteConfigDownloaded += onDownloaded;
        return pm;
    }

    [Fact]
    public void OnlineTheServedLevelsReplaceTheLocalOnesBeforeTheListenerRuns()
    {
        // A variant of the shipped list: its first three levels.
        var levels = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Levels.json")));
        // Only the first three levels are kept, so a count of 3 can only come from the served
        // file.
        levels["levels"] = new JArray(((JArray)levels["levels"]).Take(3));
        _server.LevelsFile = Path.GetTempFileName();
        File.WriteAllText(_server.LevelsFile, levels.ToString());
        // -1 marks a listener that has not run yet; the listener records the level count at the
        // moment it is called.
        int heard = -1;
        NewPM(() => heard = LevelSettings.Instance.levels.Count).NonForcedGetRemote();
        Assert.True(Engine.RunUntil(() => heard >= 0));
        Assert.Equal(3, heard);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AServerErrorIsLoggedAndTheLocalLevelsStay()
    {
        // No levels file is set on the server here.
        int local = LevelSettings.Instance.levels.Count;
        bool heard = false;
        NewPM(() => heard = true).NonForcedGetRemote();
        Assert.True(Engine.RunUntil(() => log.Any(l => l.StartsWith("ERROR: "))));
        Assert.False(heard);
        Assert.Equal(local, LevelSettings.Instance.levels.Count);
    }

    [Fact]
    public void OfflineTheGameStartsAtOnceOnTheLocalLevels()
    {
        // PM starts the game in place of GameManager's own Start.
        Start();
        // GameManager is disabled as the scene is built, so only the call under test can start the
        // game.
        Engine.RegisterScene("Game", () => { Scenes.GameScene(); Object.FindObjectOfType<GameManager>().enabled = false; });
        SceneManager.LoadScene("Game");
        Engine.Step();
        Assert.Null(LevelSettings.Instance.lastGameObject);
        Engine.InternetReachability = NetworkReachability.NotReachable;
        // No frames run between the call and the checks, so the start must happen inside the call.
        NewPM(() => { }).NonForcedGetRemote();
        Assert.NotNull(LevelSettings.Instance.lastGameObject);
        Assert.True(GameManager.Instance.mainMenuPanel.activeSelf);
        Assert.Contains("No internet connection, level settings...", log);
    }
}
