// Menu, shop, music, hidden controls, debug jump, pickups, bolts, moving platform, effects,
// rate us, remove ads and the components they rest on, through the scenes of example/ (Scenes).
using System.Reflection;
using PurchasingSystem;
using RateUsSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static TestRun;
using Object = UnityEngine.Object;

/// <summary>
/// Plays scenes through TestRun's Start. It checks panels, PlayerPrefs, coins, car index and
/// on-screen text after clicks, key presses and elapsed time.
/// </summary>
public class GameFeatureTests
{
    static GameManager Game => TestRun.Game;
    static CurrentCarManager Cars => CurrentCarManager.Instance;
    static bool Shows(string text) => Object.FindObjectsOfType<Text>().Any(t => t.text == text);
    /// <summary>
    /// Reads the colour of a car button's "Car Background" child image; this is how the shop marks
    /// a car's state.
    /// </summary>
    static Color Background(int car) => Game.carButtons[car].transform.Find("Car Background").GetComponent<Image>().color;

    /// <summary>
    /// Every click must hit its button. The single Step afterwards lets the UI respond before the
    /// caller asserts.
    /// </summary>
    static void Click(string button, int times = 1)
    {
        for (int i = 0; i < times; i++) Assert.True(Engine.Click(button));
        Engine.Step();
    }

    [Fact]
    public void SettingsShowsTheMenuButNotOverTheLosePanel()
    {
        Start(cars: 1);
        PlayWithTrainAt(340);
        Engine.Run(1);
        Click("ShowMainMenu");
        Engine.Run(0.7f);
        Assert.True(Game.mainMenuPanel.activeSelf);
        Assert.False(Game.mainOverlayPanel.activeSelf || Game.coinsParent.activeSelf);

        Start(cars: 1);
        PlayWithTrainAt(195);
        Assert.True(Engine.RunUntil(() => Game.losePanel.activeSelf, 5));
        // Once the lose panel is up, the settings button cannot be clicked. Calling
        // ShowMainMenu(true) directly does not open the menu either.
        Assert.False(Engine.Click("ShowMainMenu"));
        Game.ShowMainMenu(true);
        Assert.False(Game.mainMenuPanel.activeSelf);
    }

    [Fact]
    public void TheShopBuysWithCoinsOrSaysWhatIsMissingSelectsAndRebuildsTheQueue()
    {
        Start();
        Click("ShowCarShop");
        // Green marks the selected car, white a bought one, and gray a locked one.
        Assert.Equal(new[] { Color.green, Color.white, Color.gray }, new[] { Background(0), Background(1), Background(2) });
        Click("Car 3");
        Assert.Equal(3, Cars.carIndex);
        // Car 3 costs the full 1000 starting coins. The purchase is saved as Car3 = 1, and the car
        // queue is rebuilt with Sport cars.
        Assert.Equal(0, Cars.points);
        Assert.Equal(1, PlayerPrefs.GetInt("Car3"));
        Assert.Equal(Color.green, Background(3));
        Assert.All(Level.carQueue, c => Assert.StartsWith("Sport", c.name));
        Click("Car 4");
        // Car 4 needs 2000 coins, so the message appears and the selection stays at 3.
        Assert.True(Shows("You need 2000 coins."));
        Assert.Equal(3, Cars.carIndex);
        Click("Car 1");
        Assert.Equal(1, Cars.carIndex);
        Assert.Equal(Color.white, Background(3));
        Click("ReturnToMenu");
        Engine.Run(0.7f);
        Assert.False(Game.shopPanel.activeSelf);
        Assert.True(Game.mainMenuPanel.activeSelf);
        Engine.Run(2);
        // The missing-coins message is gone about two seconds later.
        Assert.False(Shows("You need 2000 coins."));
    }

    [Fact]
    public void MusicSwitchesOffAndOnAndIsSaved()
    {
        Start();
        Click("SwitchMusic");
        Assert.Equal((0f, 0), (AudioListener.volume, PlayerPrefs.GetInt("Audio")));
        Assert.Same(Game.musicOffSprite, Game.musicButton.sprite);
        Click("SwitchMusic");
        Assert.Equal((1f, 1), (AudioListener.volume, PlayerPrefs.GetInt("Audio")));
    }

    [Fact]
    public void ElevenLogoTapsOrKeyYResetTheSaveElevenShopTapsAdd10000CoinsAndKeyUFinishes()
    {
        Start(level: 4, car: 1);
        Click("ShowCarShop");
        // Ten shop-logo taps change nothing. The eleventh adds 10000, giving 11000.
        Click("ShopLogoPress", 10);
        Assert.Equal(1000, Cars.points);
        Click("ShopLogoPress");
        Assert.Equal(11000, Cars.points);
        Click("Car 4");
        Click("ReturnToMenu");
        // Ten logo taps keep level 4. The eleventh resets level, car and the Car4 purchase, and
        // sets coins back to 1000.
        Click("LogoPress", 10);
        Assert.Equal(4, PlayerPrefs.GetInt("Level"));
        Click("LogoPress");
        Assert.Contains("Reset Game", log);
        Assert.Equal((0, 0, 1000, 0), (PlayerPrefs.GetInt("Level"), Cars.carIndex, Cars.points, PlayerPrefs.GetInt("Car4")));
        // The reset cars are unbought at once: the Bus costs its 2000 coins again.
        Click("ShowCarShop");
        Assert.Equal(Color.gray, Background(4));
        Click("Car 4");
        Assert.True(Shows("You need 2000 coins."));
        Assert.Equal(0, Cars.carIndex);

        Start(level: 4);
        Cars.points = 5;
        // Key Y resets the save the same way, taking 5 coins back to 1000.
        Engine.PressKey(KeyCode.Y);
        Engine.Step();
        Assert.Equal((0, 1000), (PlayerPrefs.GetInt("Level"), Cars.points));

        Start();
        PlayWithTrainAt(340);
        Engine.Run(3);
        // Key U finishes the level being played, taking the saved level from 0 to 1.
        Engine.PressKey(KeyCode.U);
        Assert.True(Engine.RunUntil(() => PlayerPrefs.GetInt("Level") == 1, 5));
        Assert.Empty(Engine.Exceptions);

        // Before any car has parked the level finishes all the same.
        Start();
        Engine.Run(1);
        Engine.PressKey(KeyCode.U);
        Assert.True(Engine.RunUntil(() => PlayerPrefs.GetInt("Level") == 1, 5));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void DebugButtonsLoadTheLevelInTheInputAndLogASameOrMissingLevel()
    {
        Start();
        var first = Level;
        Click("DebugNextLevel");
        Assert.Contains("Index to load: 1", log);
        Assert.Equal((1, 1, 1), (Game.activeLevel, Level.levelIndex, PlayerPrefs.GetInt("Level")));
        Engine.Run(1);
        // The previous level object has been destroyed; this uses Unity's destroyed-object null
        // check.
        Assert.True(first == null);
        Assert.True(Engine.Type("LevelInput", "8"));
        Click("DebugPreviousLevel");
        // Input "8" loads index 7, so the typed number counts from one.
        Assert.Equal((7, 7), (Game.activeLevel, Level.levelIndex));
        Assert.Equal(LevelSettings.Instance.levels[7].trains.Count, Trains.Length);
        Assert.Equal("Level 3", Text("levelInfoText"));
        Engine.Type("LevelInput", "8");
        Click("DebugPreviousLevel");
        // Asking for the level already loaded only logs a message. An index of 99 logs "No such
        // level" and keeps the saved level at 7.
        Assert.Contains("Level already there!", log);
        Engine.Type("LevelInput", "99");
        Click("DebugPreviousLevel");
        Assert.Contains("No such level", log);
        Assert.Equal(7, PlayerPrefs.GetInt("Level"));
        Engine.Run(1);
        Click("HideAndPlay");
        Engine.Run(3);
        Assert.True(Level.tracks[0].isTaken);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ACarTouchingAPickupCollectsItAndItsCoinFliesToTheCounterFor100()
    {
        Start(level: 1);
        var pickup = Object.FindObjectOfType<Pickup>();
        // Play begins only once the pickup sits near 170 degrees, so the released car reaches it.
        Assert.True(Engine.RunUntil(() => Math.Abs(Delta(Angle(pickup.transform), 170)) < 1.5f, 60));
        Click("HideAndPlay");
        Assert.True(Engine.RunUntil(() => Shows("+ 100"), 3));
        Engine.Step();
        Assert.True(pickup == null);
        Assert.Empty(Trains[0].pickups);
        Assert.Equal(1000, Cars.points);
        Engine.Run(1.3f);
        // Coins stay at 1000 until the flying coin arrives. After 1.3 more seconds the count is
        // 1100 and the "+ 100" text is gone.
        Assert.Equal(1100, Cars.points);
        Assert.False(Shows("+ 100"));
        Assert.Equal("40", Text("carCountText"));
    }

    [Fact]
    public void BoltsLightTheirSlotsAndThreeBoostWithTheTankFor6_5Seconds()
    {
        Start(car: 2);
        var bolts = BoltManager.Instance;
        Image Image(string name) => Field<Image>(bolts, name);
        // Two bolts light the first two slots and fill the bar to 0.5. The count is saved as Bolt
        // = 2.
        bolts.numOfBolts = 2;
        Engine.Run(0.6f);
        Assert.True(Field<GameObject>(bolts, "boltIndicatorParent").activeSelf);
        Assert.Equal(new[] { Color.green, Color.green, Color.gray }, new[] { "boltSlot1Bg", "boltSlot2Bg", "boltSlot3Bg" }.Select(s => Image(s).color));
        Assert.Equal(0.5f, Image("mainBoltProgressBar").fillAmount, 3);
        Assert.Equal(2, PlayerPrefs.GetInt("Bolt"));

        // Reaching three bolts starts the boost: the tank becomes car 8 and the queue. The count
        // and the saved Bolt are reset, and the indicator is hidden.
        bolts.numOfBolts = 5;
        Engine.Run(0.6f);
        Assert.Equal(8, Cars.carIndex);
        Assert.All(Level.carQueue, c => Assert.StartsWith("Tank", c.name));
        Assert.Equal((0, 0), (bolts.numOfBolts, PlayerPrefs.GetInt("Bolt")));
        Assert.False(Field<GameObject>(bolts, "boltIndicatorParent").activeSelf);
        Engine.Run(3.25f);
        // 3.25 seconds into the 6.5-second boost, the timer is about half full.
        Assert.InRange(Image("boltTimerProgress").fillAmount, 0.45f, 0.55f);
        Engine.Run(3.6f);
        // At 6.85 seconds, past the 6.5-second boost, the player's car 2 is back and the timer is
        // hidden.
        Assert.Equal(2, Cars.carIndex);
        Assert.False(Image("boltTimerProgress").transform.parent.gameObject.activeSelf);

        // Three more bolts during a boost start it over, and the player's car still comes back.
        bolts.numOfBolts = 3;
        Engine.Run(2);
        bolts.numOfBolts = 3;
        Engine.Run(2);
        // The second set of three bolts arrives 2 seconds into the first boost and restarts it. At
        // 4 seconds in, the tank is still active; 5.5 seconds after that, car 2 is back.
        Assert.Equal(8, Cars.carIndex);
        Engine.Run(5.5f);
        Assert.Equal(2, Cars.carIndex);
    }

    [Fact]
    public void ThePlatformJumpsPlaysAtTheLowEndWhitensItsRingCrashesCarsWhenRisenAndTheTankWrecksIt()
    {
        Start(level: 5);
        var platform = Level.platform.transform;
        var ground = platform.GetComponent<GroundBehaviour>();
        Engine.Run(1);
        // The ring's red component is above 0.9 while the platform is low. Shortly after the
        // platform rises above -4.3, it has dropped below 0.2.
        Assert.True(ground.ringMaterial.color.r > 0.9f);
        Assert.True(Engine.RunUntil(() => platform.position.y > -4.3f, 3));
        Engine.Run(0.3f);
        Assert.True(ground.ringMaterial.color.r < 0.2f);
        Assert.False(ground.source.isPlaying);
        Engine.Run(2.5f);
        Assert.True(ground.source.isPlaying && ground.particles.isPlaying);
        Engine.Run(4); // the same point of the platform's next jump, with the train away from the cars' way
        Click("HideAndPlay");
        // A car released while the platform is risen is lost, so the count shows 39.
        Assert.True(Engine.RunUntil(() => Text("carCountText") == "39", 3));
        Assert.True(platform.position.y > -4.62f);
        Assert.True(Math.Abs(Delta(Angle(Trains[0].transform), 180)) > 30);

        Start(level: 5, car: 8);
        platform = Level.platform.transform;
        Assert.True(Engine.RunUntil(() => platform.position.y > -4.3f, 3));
        Engine.Run(2.5f);
        Click("HideAndPlay");
        // With the tank, the platform is wrecked: a ragdoll appears and the platform stays at y =
        // -5.47. The car count stays at 40.
        Assert.True(Engine.RunUntil(() => Game.ragdollParent.Cast<Transform>().Any() && platform.position.y == -5.47f, 3));
        Engine.Run(2);
        Assert.Equal(-5.47f, platform.position.y);
        Assert.Equal("40", Text("carCountText"));
    }

    [Fact]
    public void EffectsPointTheArrowRaiseATextAndShakeTheCoinBackToSize()
    {
        Start();
        var effects = EffectsManager.Instance;
        var arrow = effects.arrowImage.GetComponent<CanvasGroup>();
        effects.PointArrowAtPoint(Vector3.zero, new Vector2(0, 50));
        Assert.Equal(1, arrow.alpha);
        Engine.Run(2.8f);
        // The arrow is fully visible when pointed and fully faded 2.8 seconds later.
        Assert.Equal(0, arrow.alpha);
        effects.DisplayTextEffect("PERFECT", Vector3.zero, Color.white);
        // Exactly one Text shows "PERFECT". Its parent rises for a second and is destroyed within
        // 2.2 seconds of appearing.
        var text = Object.FindObjectsOfType<Text>().Single(t => t.text == "PERFECT").transform.parent;
        var y = text.localPosition.y;
        Engine.Run(1);
        Assert.True(text.localPosition.y > y);
        Engine.Run(1.2f);
        Assert.True(text == null);
        var coin = Field<RectTransform>(effects, "coinFinalPos");
        effects.ShakeCoin();
        Engine.Step();
        // The coin's scale changes one frame after the shake and is back to one within 0.4
        // seconds.
        Assert.NotEqual(Vector3.one, coin.localScale);
        Engine.Run(0.4f);
        Assert.Equal(Vector3.one, coin.localScale);
    }

    [Fact]
    public void RatePopupPausesTheGameFewerStarsThankAndFiveOpenTheStoreOnce()
    {
        Start();
        RateUS.ShowRatePopup();
        var ui = Object.FindObjectOfType<RateUIController>();
        Engine.Run(2.5f);
        // About 2.5 seconds after the popup opens, time is almost stopped.
        Assert.True(Time.timeScale < 0.01f);
        Click("Star 2");
        // Star 2 counts from zero, so the button asks for three stars and the third star is
        // filled.
        Assert.Equal("GIVE US 3 STARS", ui.Rate.GetComponentInChildren<Text>().text);
        Assert.Same(ui.FillStar, ui.Stars[2].sprite);
        Assert.Same(ui.NoFillStar, ui.Stars[3].sprite);
        Click("RateBtn");
        Assert.True(ui.ThanksDescription.activeSelf);
        Assert.Contains("RATE US: RATE_3_STARS", log);
        Engine.Run(4);
        Assert.False(ui.gameObject.activeSelf);
        // After 4 seconds the popup is closed, the rating is recorded as shown but not rated, and
        // time is back to normal.
        Assert.True(RateUS.Showed && !RateUS.Rated);
        Assert.True(Time.timeScale > 0.99f);

        RateUS.ShowRatePopup();
        Assert.False(ui.gameObject.activeSelf);
        // ShowRatePopup does nothing after it has shown once. Resetting the private _showedOnce
        // flag lets it open again.
        typeof(RateUS).GetField("_showedOnce", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        RateUS.ShowRatePopup();
        // Clicking Rate without picking stars opens the store link, marks the rating as done, and
        // destroys the popup within 0.5 seconds.
        Click("RateBtn");
        Assert.Equal("https://itunes.apple.com/app/idapple app id", Application.lastOpenedURL);
        Assert.True(RateUS.Rated);
        Engine.Run(0.5f);
        Assert.True(ui == null);
    }

    [Fact]
    public void RemoveAdsFailsUnpaidWhileTheStoreIsNotInitialisedAndAPurchaseDisablesAdsAndHidesTheButton()
    {
        Start("AppPreLoading");
        Assert.True(Engine.RunUntil(() => Game != null && !SceneManager.GetSceneByName("AppPreLoading").isLoaded, 10));
        Click("Purchase");
        Click("RestorePurchases");
        Assert.Contains("GAME ACTION: REMOVE_ADS_CLICK", log);
        // Before the store is initialised, both purchase and restore only log a failure. Nothing
        // is bought and ads stay on.
        Assert.Contains("BuyProductID FAIL. Not initialized.", log);
        Assert.Contains("RestorePurchases FAIL. Not initialized.", log);
        Assert.False(Purchaser.Instance.Purchased || AdsSystem.Ads.AdsDisabled);
        // A successful purchase disables ads and removes the button from the scene.
        Purchaser.Instance.OnPurchased();
        Assert.True(AdsSystem.Ads.AdsDisabled);
        Assert.False(Engine.Click("Purchase"));
    }

    [Fact]
    public void ACrashWreckTakesTheCarsDestroyColourThenFadesAndGoes()
    {
        Start(cars: 2);
        PlayWithTrainAt(190);
        Engine.Run(1.5f);
        var wreck = Object.FindObjectOfType<RagdollBit>();
        var materials = wreck.GetComponentsInChildren<Renderer>().SelectMany(r => r.materials).ToArray();
        // Every wreck material turns red but keeps its own alpha.
        Assert.All(materials, m => Assert.Equal(Color.red with { a = m.color.a }, m.color));
        Engine.Run(0.6f);
        // After 0.6 seconds every material is part-way faded. One second later the wreck is
        // inactive.
        Assert.All(materials, m => Assert.InRange(m.color.a, 0.01f, 0.99f));
        Engine.Run(1);
        Assert.False(wreck.gameObject.activeSelf);
    }
}
