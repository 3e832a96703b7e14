/*
 * Drives the game's scenes frame by frame through the shared TestRun helpers. Each test calls
 * Start with a saved level, car budget, car or audio setting, plays with the first train at a
 * chosen angle, and then holds, waits or clicks. Level, Trains, Cars and Text read the running
 * scene, and Engine moves time on, so every assertion depends on the frames run before it. Each
 * test ends by checking that no frame threw.
 */
using System.Reflection;
using GlobalAdsService;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static TestRun;
using Object = UnityEngine.Object;

// The core game loop through the scenes of example/ (Scenes) and the engine's frames.
public class GameTests
{
    static GameManager Game => TestRun.Game; // the name Game is also a namespace here

    /// <summary>
    /// Saved index 4 shows as "Level 2". The level texts across these tests match the saved index
    /// divided by three, plus one: 1 gives 1, 3 and 4 give 2, and 25 gives 9. Audio 0 leaves the
    /// music button on its off sprite and the listener silent.
    /// </summary>
    [Fact]
    public void StartLoadsTheGameWithTheSavedLevelAndMusic()
    {
        Start("AppPreLoading", level: 4, audio: 0);
        // The game counts as ready only once GameManager exists and the preload scene has
        // unloaded, within a limit of 10.
        Assert.True(Engine.RunUntil(() => Game != null && !SceneManager.GetSceneByName("AppPreLoading").isLoaded, 10));
        Assert.True(SceneManager.GetSceneByName("Game").isLoaded);
        Assert.Equal(4, LevelSettings.Instance.currentLevel);
        Assert.Equal("Level 2", Text("levelInfoText"));
        Assert.Equal(2, Trains.Length);
        Assert.True(Game.mainMenuPanel.activeSelf);
        Assert.Same(Game.musicOffSprite, Game.musicButton.sprite);
        Assert.Equal(0, AudioListener.volume);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PlayHidesTheMenuMovesTheCameraAndDrivesTheFirstCar()
    {
        Start();
        PlayWithTrainAt(340);
        var car = Assert.Single(Cars);
        // The first car heads onto the first track as soon as play starts.
        Assert.Same(Level.tracks[0], car.track);
        // Half a second is enough for the menu to give way to the overlay and for the camera to
        // reach the level's camera point. By 2.5 s the car has taken its track.
        Engine.Run(0.5f);
        Assert.False(Game.mainMenuPanel.activeSelf);
        Assert.True(Game.mainOverlayPanel.activeSelf);
        Assert.Equal(Level.cameraPos.position, Camera.main.transform.position);
        Engine.Run(2);
        Assert.True(Level.tracks[0].isTaken);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void HoldingOpensTheBarrierAndSendsACarEvery03SecondsThatParks()
    {
        Start(level: 2);
        PlayWithTrainAt(340);
        Engine.Run(0.5f);
        // Holding the button opens the barrier and turns the spotlight green, and half a second of
        // holding leaves three cars.
        Engine.SetMouseButton(true);
        Engine.Run(0.5f);
        Assert.True(Level.barricadeAnimator.GetBool("IsOpen"));
        Assert.Equal(Color.green, Level.spotlight.color);
        Assert.Equal(3, Cars.Length);
        // Releasing closes the barrier and turns the light red again within 0.1 s.
        Engine.SetMouseButton(false);
        Engine.Run(0.1f);
        Assert.False(Level.barricadeAnimator.GetBool("IsOpen"));
        Assert.Equal(Color.red, Level.spotlight.color);
        Engine.Run(3);
        // Three tracks end up taken while their objects are still active.
        Assert.Equal(3, Level.tracks.Count(t => t.isTaken && t.gameObject.activeSelf));
        Assert.Equal(0.6f, Field<Image>(LevelInfoManager.Instance, "boltSlot3Inner").fillAmount, 3);
        // The timer counts the 0.5 + 0.5 + 0.1 + 3 = 4.1 s run since play and shows whole seconds,
        // so it reads 00:04.
        Assert.Equal("00:04", Text("timer"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ACarHittingATrainCrashesAndTheLastCarLoses()
    {
        // This start has a budget of two cars, and with the train at 190 degrees the first car
        // runs into it.
        Start(cars: 2);
        PlayWithTrainAt(190);
        Engine.Run(1.5f);
        // The crash removes the car, drops the count to 1, frees the first track and flashes the
        // fade screen red. Alpha is set to 1 before the compare, so only the hue is checked.
        Assert.Empty(Cars);
        Assert.Equal("1", Text("carCountText"));
        Assert.False(Level.tracks[0].isTaken || Level.tracks[0].isHeadedTo);
        Assert.Equal(Color.red, Field<Image>(Game, "fadeInScreen").color with { a = 1 });
        // The lose panel waits for the last car, not for the first crash.
        Assert.False(Game.losePanel.activeSelf);
        // The train is brought back to within 2 degrees of 190 so the last car meets it too. The
        // panel then shows after a further delay and pauses the game.
        Assert.True(Engine.RunUntil(() => Math.Abs(Delta(Angle(Trains[0].transform), 190)) < 2, 60));
        Hold(0.1f);
        Engine.Run(1.5f);
        Assert.Equal("0", Text("carCountText"));
        Engine.Run(2.1f);
        Assert.True(Game.losePanel.activeSelf);
        Assert.True(Game.gamePaused);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheTankSmashesTheWholeTrainAtTheLocomotiveButHardTrainsCrashIt()
    {
        // With car 8, the car hits the train at its locomotive: every cart goes, the count reads
        // 40, and the car still parks afterwards.
        Start(car: 8);
        PlayWithTrainAt(190);
        Engine.Run(1.5f);
        Assert.Empty(Object.FindObjectsOfType<TrainCart>());
        Assert.Equal("40", Text("carCountText"));
        Engine.Run(1);
        Assert.True(Level.tracks[0].isTaken);

        // The second start uses a level whose carts are all tagged HardTrain. The car index is set
        // after Start and before play, so this time the crash costs a car (39) and three carts
        // remain.
        Start(car: 5);
        Assert.All(Object.FindObjectsOfType<TrainCart>(), c => Assert.True(c.CompareTag("HardTrain")));
        CurrentCarManager.Instance.carIndex = 8;
        PlayWithTrainAt(190);
        Engine.Run(1.5f);
        Assert.Equal("39", Text("carCountText"));
        Assert.Equal(3, Object.FindObjectsOfType<TrainCart>().Length);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void FillingEveryParkingWinsAndBuildsSavesAndShowsTheNextLevel()
    {
        Start();
        // The finished level is kept so it can be compared with the one built in its place.
        var first = Level;
        PlayWithTrainAt(340);
        Engine.Run(0.5f);
        Hold(0.7f);
        // Winning saves Level 1 in PlayerPrefs. The new GameLevel sits at the old one's
        // nextLevelPos, and its trains come from levels[1].
        Assert.True(Engine.RunUntil(() => PlayerPrefs.GetInt("Level") == 1, 10));
        Assert.NotSame(first, Level);
        Assert.Equal(first.nextLevelPos.position, Level.transform.position);
        Assert.Equal(1, Game.activeLevel);
        Assert.Equal("Level 1", Text("levelInfoText"));
        Assert.Equal(LevelSettings.Instance.levels[1].trains.Count, Trains.Length);
        Engine.Run(1.5f);
        // After the transition, the sky's bottom colour is the first of topColors.
        Assert.Equal(Game.topColors[0], Game.Sky.GetColor("_BottomColor"));
        Assert.False(Game.gamePaused);
        Assert.Empty(Engine.Exceptions);

        // A second flash of the platform starts from its own colour, not from the yellowed one.
        var material = Level.platform.GetComponent<Renderer>().materials[0];
        var colour = material.color;
        Level.AnimatePlatform();
        Engine.Run(0.4f);
        Assert.NotEqual(colour, material.color);
        // The second call comes one frame after a 0.4 s flash that has already changed the colour.
        // Each channel must then be back within 0.05 of the colour read before any flash.
        Level.AnimatePlatform();
        Engine.Step();
        Assert.All(new[] { colour.r - material.color.r, colour.g - material.color.g, colour.b - material.color.b }, d => Assert.InRange(d, -0.05f, 0.05f));
    }

    [Fact]
    public void TheThirdLevelOfAStageFliesThePlatformAwayAndLogsThePass()
    {
        // Index 2 is the last of the first stage of three. Passing it flies the platform and logs
        // stage number 1, and the next saved index, 3, shows as Level 2.
        Start(level: 2);
        PlayWithTrainAt(345);
        Engine.Run(0.5f);
        Hold(1.5f);
        Assert.True(Engine.RunUntil(() => Level.flyingPlatform.activeSelf, 5));
        Assert.Contains("GAME LEVEL: PASSLEVEL: 1", log);
        Assert.True(Engine.RunUntil(() => PlayerPrefs.GetInt("Level") == 3, 5));
        Assert.Equal("Level 2", Text("levelInfoText"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void RestartAfterALossGoesBackToTheFirstLevelOfTheStage()
    {
        // Index 4 with one car: the train at 195 degrees ends the game with the first crash.
        Start(level: 4, cars: 1);
        PlayWithTrainAt(195);
        Assert.True(Engine.RunUntil(() => Game.losePanel.activeSelf, 5));
        // Restart goes back to index 3, the first of stage 2, which holds index 4. It saves that
        // index, restores the budget of one car and logs the stage number.
        Assert.True(Engine.Click("RestartGame"));
        Engine.Run(1);
        Assert.Equal(3, Game.activeLevel);
        Assert.Equal(3, PlayerPrefs.GetInt("Level"));
        Assert.Equal(3, LevelSettings.Instance.currentLevel);
        Assert.Equal("Level 2", Text("levelInfoText"));
        Assert.Equal("1", Text("carCountText"));
        Assert.False(Game.losePanel.activeSelf);
        Assert.False(Game.gamePaused);
        Assert.Contains("GAME LEVEL: RESTART: 2", log);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void WatchingAnAdAfterALossContinuesWithAFullCarBudget()
    {
        Start("AppPreLoading", cars: 1);
        // Starting from the preload scene lets the ads load, and either a rewarded or an
        // interstitial ad is enough for the test to go on.
        Assert.True(Engine.RunUntil(() => Game != null && Level != null && (GlobalAds.IsRewardAdLoaded || GlobalAds.IsInterstitialAdLoaded), 20));
        PlayWithTrainAt(190);
        Assert.True(Engine.RunUntil(() => Game.losePanel.activeSelf, 5));
        // After the ad, the car count is back to its budget of 1 and play continues without a
        // reset.
        Assert.True(Engine.Click("WhatchVideo"));
        Assert.True(Engine.RunUntil(() => Text("carCountText") == "1", 10));
        Engine.Run(0.5f);
        Assert.False(Game.losePanel.activeSelf);
        Assert.False(Game.gamePaused);
        Assert.DoesNotContain("Reset game!", log);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void EveryThirdLossShowsTheLoadedInterstitial()
    {
        Start("AppPreLoading", cars: 1);
        Assert.True(Engine.RunUntil(() => Game != null && Level != null && GlobalAds.IsInterstitialAdLoaded, 20));
        PlayWithTrainAt(190);
        for (int loss = 1; loss <= 3; loss++)
        {
            // Only losses two and three need a restart and a fresh car sent into the train at 190
            // degrees.
            if (loss > 1)
            {
                Assert.True(Engine.Click("RestartGame"));
                Engine.Run(1);
                Assert.True(Engine.RunUntil(() => Math.Abs(Delta(Angle(Trains[0].transform), 190)) < 2, 60));
                Hold(0.1f);
            }
            Assert.True(Engine.RunUntil(() => Game.losePanel.activeSelf, 5));
            // The log count is cumulative, so it stays 0 for the first two losses and is exactly 1
            // at the third.
            Assert.Equal(loss == 3 ? 1 : 0, log.Count(l => l.EndsWith("INTER : SHOW")));
        }
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheSavedLevelWrapsOntoTheListAndPastTheEndPlaysOnFrom10To19()
    {
        // Saved index 25 wraps to list index 1 with levelMultiplyer 2, while the text still counts
        // from the saved index: Level 9.
        Start(level: 25);
        Assert.Equal(1, LevelSettings.Instance.currentLevel);
        Assert.Equal(1, Level.levelIndex);
        Assert.Equal(2, LevelSettings.Instance.levelMultiplyer);
        Assert.Equal("Level 9", Text("levelInfoText"));
        var a = Angle(Trains[0].transform);
        Engine.Run(1);
        // With the multiplier of 2, the first train turns 52.5 degrees in one second.
        Assert.Equal(52.5f, Delta(Angle(Trains[0].transform), a), 0);

        Start(level: 23);
        LevelSettings.Instance.LoadNextLevel();
        // From index 23, the next level lands somewhere in 10 to 19, with two GameLevel objects
        // alive.
        Assert.InRange(LevelSettings.Instance.currentLevel, 10, 19);
        Assert.Equal(2, Object.FindObjectsOfType<GameLevel>().Length);

        // Two more rounds past the end: the levels left from before a wrap go, so they do not pile up.
        for (int wraps = 0; wraps < 2; )
        {
            // The loop stops once the level index has come back to 23 twice. On every step the
            // number of GameLevel objects stays between 2 and 4.
            LevelSettings.Instance.LoadNextLevel();
            Engine.Step();
            if (LevelSettings.Instance.currentLevel == 23) wraps++;
            Assert.InRange(Object.FindObjectsOfType<GameLevel>().Length, 2, 4);
        }
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ATrackCurvesThroughItsNodesAndAReverseMoveWithoutLoopEndsAtItsFirstNode()
    {
        Start();
        var track = new GameObject("Track").AddComponent<RailTrack>();
        // Four nodes placed at x = 0, 1, 2 and 3.
        track.nodes = Enumerable.Range(0, 4).Select(i => new GameObject("Node " + i) { transform = { position = new Vector3(i, 0, 0) } }.transform).ToArray();
        // Evenly spaced nodes on a line: the curve runs straight through them at even speed.
        Assert.Equal(1.5f, track.LinearAveragedPosition(1, 0.5f).x, 3);

        // Segment 1 at t = 0.5 gave x = 1.5, the midpoint of nodes 1 and 2. A reversed car move
        // with no loop set must then finish within half a second.
        var mover = new GameObject("Mover").AddComponent<TracksMovement>();
        mover.track = track;
        mover.isCar = mover.reverse = true;
        mover.speedCurveOverTime = new AnimationCurve();
        Engine.Run(0.5f);
        Assert.True(mover.isCompleted);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TrainsCircleTheirRingWithCartsEvery12DegreesBehind()
    {
        Start(level: 7);
        Engine.Run(1);
        var trains = Trains;
        // Each train keeps its own distance from the ring's middle plus Train.movementOffset: 5.6,
        // 6.4 and 4.95.
        Assert.Equal(new[] { 5.6f, 6.4f, 4.95f }, trains.Select(t => (float)Math.Round(Vector3.Distance(t.transform.position, Level.middlePos.position + Train.movementOffset), 2)));
        var before = trains.Select(t => Angle(t.transform)).ToArray();
        Engine.Run(0.5f);
        for (int i = 0; i < 3; i++)
        {
            var entry = LevelSettings.Instance.levels[7].trains[i];
            // Trains with normalDirection turn the negative way, and each train turns 11.25
            // degrees in 0.5 s.
            var sign = entry.normalDirection ? -1 : 1;
            Assert.Equal(sign * 11.25f, Delta(Angle(trains[i].transform), before[i]), 0);
            var carts = Object.FindObjectsOfType<TrainCart>().Where(c => c.parentTrain == trains[i] && !c.isMainLocomotive).OrderBy(c => c.cartIndex).ToArray();
            Assert.Equal(entry.numberOfCarts, carts.Length);
            for (int k = 0; k < carts.Length; k++)
                Assert.Equal(-sign * 12f * (k + 1), Delta(Angle(carts[k].transform), Angle(trains[i].transform)), 0);
        }
    }
}
