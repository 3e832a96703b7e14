/*
 * Runs a parking game in one scene. It drives the menu, shop and sound toggle, builds each level's
 * car queue and parking state, spawns a car while the player holds a tap, and reacts when cars
 * park or crash. Update passes input only when the game is unpaused, the camera is still, the menu
 * is hidden and no UI element is under the pointer. SpawnCar and DriveCar then give the new car a
 * free track and subscribe OnCarFinished and OnCarCrashed. Parkings count up to the level's quota,
 * which triggers FinishParking and the WinGame rebuild; crashes spend cars until LoseGame runs.
 * The level index and audio choice are kept in PlayerPrefs.
 */
#pragma warning disable 0162
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using GameAnalytics;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class GameManager : MonoBehaviour
{
    static GameManager instance;

    public static GameManager Instance
    {
        // Finds the scene's GameManager on first access and caches it. An object whose destroyed
        // flag is set is skipped, so the getter returns null when no usable instance exists.
        get
        {
            if (instance == null)
            {
                var sceneInstance = FindObjectOfType<GameManager>();

                if (sceneInstance != null && !sceneInstance.destroyed)
                {
                    instance = sceneInstance;
                }
            }

            return instance;
        }
        private set { instance = value; }
    }

    /// <summary>
    /// Invoked at the start of RestartGameRoutine, after the old level objects are deleted and
    /// before the level is rebuilt.
    /// </summary>
    public Action onGameRestart;

    /// <summary>
    /// Loaded from PlayerPrefs "Audio" (default 1) in InitializeGame and flipped by SwitchMusic. It
    /// sets the global AudioListener volume, so it mutes sound effects as well as music.
    /// </summary>
    [HideInInspector]
    public bool
        musicOn;

    private bool destroyed;

    /// <summary>
    /// Its "_TopColor" and "_BottomColor" properties are blended by TriggerSkyboxColorChange
    /// whenever a level above 0 is set up.
    /// </summary>
    public Material Sky;

    [Header("Settings and References")]
    [Space(10)]
    [SerializeField]
    private float explosionForce = 400;

    [SerializeField]
    private Text timer;

    [SerializeField]
    private Camera playerCamera;

    [SerializeField]
    private Image fadeInScreen;

    /// <summary>
    /// Button i is paired with CurrentCarManager.avaialableCars[i]; UpdateShopList and
    /// ClickCarButton both rely on this index match.
    /// </summary>
    [SerializeField]
    [Space(10)]
    public List<Button> carButtons = new List<Button>();

    /// <summary>
    /// SetLight switches these by the "_EMISSION" keyword. Because they are shared material assets,
    /// every renderer using them changes at once.
    /// </summary>
    [SerializeField]
    private Material greenLight, orangeLight, redLight;

    /// <summary>
    /// Raw, unbounded level index that is saved to PlayerPrefs "Level". Each run of three indices
    /// is one displayed level (lvl / 3 + 1), and the third stage of each run (lvl % 3 == 2) uses
    /// the no-exit platform.
    /// </summary>
    [HideInInspector]
    public int activeLevel;

    /// <summary>
    /// Saved level read at startup. SetActiveLevel skips LoadNextLevel for this index because
    /// InitializeGame has already summoned it.
    /// </summary>
    public int startLevel;

    /// <summary>
    /// Level index wrapped by the number of level definitions; for example, index 25 with 10
    /// definitions gives 5.
    /// </summary>
    [HideInInspector]
    public int currentGameLevel;

    [SerializeField]
    private GameObject carRagdoll;

    [SerializeField]
    [Space(10)]
    public GameObject carPrefab;

    [SerializeField]
    public GameObject platformRagDoll;

    [SerializeField]
    public GameObject platformRagdollBits;

    [SerializeField]
    public GameObject explosionPrefab;

    [SerializeField]
    [Space(10)]
    public Material parkingTaken;

    [SerializeField]
    public Material parkingMaterial;

    [SerializeField]
    public AudioClip carsfx, boom, click, carparked;

    [SerializeField]
    public AudioSource sfxSource;

    [SerializeField]
    private Material skyboxMaterial;

    [SerializeField]
    private GameObject locoRagdoll;

    [SerializeField]
    private GameObject cartRagdoll;

    [SerializeField]
    private GameObject winPanel;

    [SerializeField]
    private GameObject continuePanel;

    [SerializeField]
    public GameObject losePanel;

    [SerializeField]
    private Transform centerPosition;

    [SerializeField]
    private Transform topPosition;

    [SerializeField]
    private Text carCountText;

    [SerializeField]
    private Image parkPanel;

    [SerializeField]
    private Text parkText;

    [SerializeField]
    public Transform ragdollParent;

    [SerializeField]
    public Transform cameraMenuPos;

    [SerializeField]
    public GameObject mainMenuPanel;

    [SerializeField]
    public GameObject mainOverlayPanel;

    [SerializeField]
    public GameObject collectPickupEffect;

    [SerializeField]
    public GameObject shopPanel;

    [SerializeField]
    public Transform shopOutsidePos;

    [SerializeField]
    public Transform shopInsidePos;

    [SerializeField]
    public GameObject coinsParent;

    [SerializeField]
    public Image logoImage;

    [SerializeField]
    public Text shopImage;

    /// <summary>
    /// Number of cars the player may lose. carCount is reset to it for each level and on continue,
    /// each crash subtracts one, and reaching zero calls LoseGame.
    /// </summary>
    public int maxCards = 40;

    /// <summary>
    /// Minimum seconds between two spawns while the tap is held.
    /// </summary>
    public float spawnCarEvery = 0.3f;
    /// <summary>
    /// Seconds WinGame waits after the train explosions before building the next level.
    /// </summary>
    public float waitTimeLevel = 2.0f;

    Vector3 signFirstPos;

    /// <summary>
    /// Target colors of the sky transition that is currently running.
    /// </summary>
    Color skyboxColorTop, skyboxColorBottom;

    [HideInInspector]
    public bool isTapDown;

    /// <summary>
    /// Grows only on frames where Update gets past all of its gates, and is reset for each level.
    /// </summary>
    float timeInGame;

    [HideInInspector]
    public bool gamePaused;

    Sequence showSignSequence;

    /// <summary>
    /// Cars the player may still lose, shown in carCountText.
    /// </summary>
    int carCount;

    /// <summary>
    /// Parkings completed in the current level, compared against the level's numberOfParkings.
    /// </summary>
    int parkingsSecured;

    /// <summary>
    /// True while a camera tween runs; Update takes no input then.
    /// </summary>
    bool isCameraMoving;

    [SerializeField]
    [Space(10)]
    public Color activeCarBgColor;

    [SerializeField]
    public Color inactiveCarBgColor;

    [SerializeField]
    public Color unavailableCarBgcolor;

    [SerializeField]
    public GameObject textMessagePrefab;

    [SerializeField]
    public Sprite musicOnSprite;

    [SerializeField]
    public Sprite musicOffSprite;

    [SerializeField]
    public Image musicButton;

    [SerializeField]
    public Image carsButton;

    [SerializeField]
    public Image carsReturnButton;

    [SerializeField]
    public Image playButton;

    [SerializeField]
    public Image settingsButton;

    [SerializeField]
    public Image replayButton;

    [SerializeField]
    public Image adButton;

    AudioSource source;

    [Header("Settings")]
    [Space(10)]
    public List<Color> topColors = new List<Color>();

    public List<Color> bottomColors = new List<Color>();

    int logoClicks;

    /// <summary>
    /// Cars currently driving. DriveCar adds one and a finish or crash removes one, and Update
    /// plays the looping source on this object while the count is above zero.
    /// </summary>
    int carsInLevel;

    bool isCarDriving;

    bool isCarWaiting;

    /// <summary>
    /// Most recent spawned car. DriveCar reads it, so SpawnCar must run first.
    /// </summary>
    GameObject currentCar;

    TracksMovement currentCarMovement;

    /// <summary>
    /// Each routine is kept so a new run can stop the previous instance of the same routine before
    /// starting.
    /// </summary>
    IEnumerator endLevelRoutine, levelNewRoutine, queueRoutine, winLevelRoutine, winWholeGameRoutine;

    float firstTap;

    /// <summary>
    /// Time.time of the last spawn, used by Update to throttle spawning.
    /// </summary>
    float lastCarSpawn;

    [SerializeField]
    private Text levelInfoText;

    [SerializeField]
    private InputField levelInput;

    [SerializeField]
    public Transform carQueueParent;
    /// <summary>
    /// World position of the last queue slot at level setup; CarQueue slides the front queue car
    /// here.
    /// </summary>
    Vector3 initialCarSpawn;
    /// <summary>
    /// Number of CarQueue runs since the last level setup. The first run removes element 1 instead
    /// of element 0.
    /// </summary>
    int queueIteration;

    /// <summary>
    /// Every spawned car. Loops over this list check for null because cars destroyed after a crash
    /// compare equal to null in Unity.
    /// </summary>
    List<GameObject> presentCars = new List<GameObject>();

    List<GameObject> ragdolls = new List<GameObject>();
    /// <summary>
    /// Decorative cars placed at carsBackQueue during an animated level change; they are destroyed
    /// when the camera tween completes.
    /// </summary>
    List<GameObject> backQueue = new List<GameObject>();
    /// <summary>
    /// Parked cars in parking order; MoveParkedCars drives the most recent ones off.
    /// </summary>
    List<GameObject> carsParked = new List<GameObject>();

    /// <summary>
    /// Set by FinishParking to activeLevel + 1 and applied by WinGame after its delay.
    /// </summary>
    int newActiveLevel;
    int shopClicks;

    /// <summary>
    /// Position in topColors; it wraps by topColors.Count, so bottomColors must be at least as
    /// long.
    /// </summary>
    int skyBoxColorIndex;

    bool _startInput;
    #region Main Menu

    /// <summary>
    /// Number of HideMainMenu calls. Only the first call tweens the camera from the menu pose to
    /// the platform.
    /// </summary>
    int gameStartIndex;

    public void DebugLoadLevelInvoke()
    {
        DebugLoadLevelEvent();
    }
    #endregion

    private void DebugLoadLevelEvent()
    {
        StartCoroutine(DebugLoadLevel());
    }

    /// <summary>
    /// Text that is not a number is first reset to "0" so the int.Parse below cannot fail. The
    /// value then drops by one and is clamped at 0: "3" gives "2", and "abc" gives "0", then -1,
    /// then 0.
    /// </summary>
    public void DebugPreviousLevel()
    {
        if (!int.TryParse(levelInput.text, out int index))
        {
            levelInput.text = "0";
        }
        int intIndex = int.Parse(levelInput.text);
        intIndex -= 1;
        if (intIndex < 0)
        {
            intIndex = 0;
        }
        levelInput.text = intIndex.ToString();

        DebugLoadLevelInvoke();
    }

    /// <summary>
    /// Works like DebugPreviousLevel but steps up and clamps at the last definition; with 10
    /// levels, "9" stays "9".
    /// </summary>
    public void DebugNextLevel()
    {
        if (!int.TryParse(levelInput.text, out int index))
        {
            levelInput.text = "0";
        }
        int intIndex = int.Parse(levelInput.text);
        intIndex += 1;
        if (intIndex >= LevelSettings.Instance.levels.Count)
        {
            intIndex = LevelSettings.Instance.levels.Count - 1;
        }
        levelInput.text = intIndex.ToString();

        DebugLoadLevelInvoke();
    }

    /// <summary>
    /// Rejects an index equal to activeLevel or outside the definitions. Otherwise it tears down
    /// the current level and rebuilds it through SetActiveLevel with loadLevelDebug set. Nothing is
    /// yielded, so the whole body runs inside the StartCoroutine call.
    /// </summary>
    IEnumerator DebugLoadLevel()
    {
        int loadIndex = int.Parse(levelInput.text);
        if (loadIndex == activeLevel)
        {
            Debug.LogError("Level already there!");
        }
        else
        {

            if (loadIndex < 0 || loadIndex >= LevelSettings.Instance.levels.Count)
            {
                Debug.LogError("No such level");
            }
            else
            {
                LevelSettings.Instance.DeleteAllLevels();
                Debug.Log("Index to load: " + loadIndex);

                // Pausing keeps Update from spawning cars while objects are being torn down.
                gamePaused = true;
                foreach (var item in GetCurrentPlatform().trains)
                {
                    if (!item.isCar)
                    {
                        // Each non-car train is swapped for a locomotive or cart ragdoll plus an
                        // explosion, both placed under ragdollParent.
                        Instantiate(item.isLoco ? locoRagdoll : cartRagdoll, item.transform.position, item.transform.rotation, ragdollParent);
                        item.gameObject.SetActive(false);
                        var explosion = Instantiate(explosionPrefab, item.transform.position, item.transform.rotation, ragdollParent);
                        Destroy(explosion, 3);
                    }
                }

                sfxSource.PlayOneShot(boom);

                SetLight(0);
                timeInGame = 0;

                foreach (var presentCar in presentCars)
                {
                    if (presentCar != null)
                    {
                        Destroy(presentCar.gameObject, 0.1f);
                    }
                }

                foreach (GameObject ragdoll in ragdolls)
                {
                    Destroy(ragdoll.gameObject, 0.1f);
                }

                foreach (RailTrack track in GetCurrentPlatform().tracks)
                {
                    track.GetComponent<Renderer>().material = parkingMaterial;
                }

                activeLevel = loadIndex;
                currentGameLevel = loadIndex % LevelSettings.Instance.levels.Count;

                SetActiveLevel(activeLevel, true, currentGameLevel, false, true);
                gamePaused = false;

                // Destroys everything under ragdollParent at once, including the ragdolls and
                // explosions created above.
                foreach (Transform item in ragdollParent)
                {
                    Destroy(item.gameObject);
                }

            }
        }

        yield break;
    }
    #region CommonMethods

    /// <summary>
    /// Hides the menu and launches the first car at once. isCameraMoving is cleared after
    /// HideMainMenu sets it, so Update accepts input during the opening camera tween.
    /// </summary>
    public void HideAndPlay()
    {
        HideMainMenu();
        SpawnCar();
        isCameraMoving = false;
        DriveCar();
    }

    /// <summary>
    /// Fades the menu out and the in-game overlay in over 0.4 s, punches the play button and shows
    /// the coin display.
    /// </summary>
    public void HideMainMenu()
    {
        playButton.DOKill();
        playButton.GetComponent<AudioSource>().Play();
        playButton.transform.localScale = Vector2.one;
        playButton.transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.2f, 10, 1);

        coinsParent.gameObject.SetActive(true);
        mainMenuPanel.GetComponent<CanvasGroup>().alpha = 1;
        mainMenuPanel.gameObject.SetActive(true);
        // The menu object is switched off only when the fade completes, so Update's check on
        // mainMenuPanel.activeSelf keeps blocking taps for those 0.4 s.
        mainMenuPanel.GetComponent<CanvasGroup>().DOFade(0, 0.4f).onComplete = () =>
        {
            mainMenuPanel.gameObject.SetActive(false);
        };

        shopPanel.gameObject.SetActive(false);
        mainOverlayPanel.gameObject.SetActive(true);
        mainOverlayPanel.GetComponent<CanvasGroup>().alpha = 0;
        mainOverlayPanel.GetComponent<CanvasGroup>().DOFade(1, 0.4f);

        if(this.gameStartIndex == 0)
        {
            isCameraMoving = true;
            if(GetCurrentPlatform() != null)
            {
                Camera.main.transform.DOMove(GetCurrentPlatform().cameraPos.position, 0.4f);
                Camera.main.transform.DORotateQuaternion(GetCurrentPlatform().cameraPos.rotation, 0.4f).onComplete = () =>
                {
                    isCameraMoving = false;
                };
            }
            
        }

        this.gameStartIndex++;
    }

    /// <summary>
    /// Does nothing while the lose panel is showing. With animate false, the menu and camera pose
    /// are set instantly, which is the startup path. With animate true, the menu fades in while the
    /// overlay fades out.
    /// </summary>
    public void ShowMainMenu(bool animate = false)
    {
        if(this.losePanel.activeSelf)
        {
            return;
        }

        if (animate)
        {
            settingsButton.transform.localScale = Vector2.one;
            settingsButton.transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.2f, 10, 1);
        }

        mainMenuPanel.gameObject.SetActive(true);

        shopPanel.gameObject.SetActive(false);
        shopPanel.transform.position = shopOutsidePos.transform.position;

        mainOverlayPanel.gameObject.SetActive(false);
        coinsParent.gameObject.SetActive(false);

        if (!animate)
        {
            mainMenuPanel.GetComponent<CanvasGroup>().alpha = 1;
            playerCamera.transform.position = cameraMenuPos.transform.position;
            playerCamera.transform.rotation = cameraMenuPos.transform.rotation;
        }
        else
        {
            mainMenuPanel.GetComponent<CanvasGroup>().alpha = 0;
            mainMenuPanel.GetComponent<CanvasGroup>().DOFade(1, 0.6f);
            mainOverlayPanel.gameObject.SetActive(true);
            settingsButton.GetComponent<AudioSource>().Play();
            mainOverlayPanel.GetComponent<CanvasGroup>().alpha = 1;
            mainOverlayPanel.GetComponent<CanvasGroup>().DOFade(0, 0.6f).onComplete = () =>
            {
                mainOverlayPanel.gameObject.SetActive(false);
            };
        }
    }

    /// <summary>
    /// Creates a floating text under parentObject that rises 220 local units and fades over 2.3 s,
    /// then destroys itself when the move tween completes.
    /// </summary>
    public void ShowMessageUI(string text, Transform parentObject, Vector3 initialPos)
    {
        GameObject textMessage = Instantiate(textMessagePrefab, initialPos, Quaternion.identity, parentObject);
        textMessage.GetComponentInChildren<Text>().text = text;
        textMessage.GetComponent<CanvasGroup>().DOFade(0, 2.3f).SetEase(Ease.InCubic);
        textMessage.transform.DOLocalMoveY(textMessage.transform.localPosition.y + 220, 2.3f).onComplete = () =>
        {
            Destroy(textMessage);
        };
    }

    /// <summary>
    /// Refreshes each shop button from the matching car definition and needs the child objects
    /// named "Cars Text", "Car Background" and "Car Sprite". A car with cost 0 counts as owned. The
    /// background shows the selected car in the active color, other owned cars in the inactive
    /// color, and the rest as unavailable.
    /// </summary>
    public void UpdateShopList()
    {
        for (int i = 0; i < carButtons.Count; i++)
        {
            Text carNameText = carButtons[i].gameObject.transform.Find("Cars Text").GetComponent<Text>();
            Image background = carButtons[i].gameObject.transform.Find("Car Background").GetComponent<Image>();
            Image carSprite = background.gameObject.transform.Find("Car Sprite").GetComponent<Image>();
            bool owned = false;

            if (i < CurrentCarManager.Instance.avaialableCars.Count)
            {
                owned = CurrentCarManager.Instance.avaialableCars[i].wasBought;
                if (CurrentCarManager.Instance.avaialableCars[i].cost == 0)
                {
                    owned = true;
                }
            }

            carNameText.text = owned ? CurrentCarManager.Instance.avaialableCars[i].name : CurrentCarManager.Instance.avaialableCars[i].name;
            background.color = i == CurrentCarManager.Instance.carIndex ? activeCarBgColor : (owned ? inactiveCarBgColor : unavailableCarBgcolor);

            carSprite.color = Color.white;
        }
    }

    /// <summary>
    /// Shows the menu at once, slides the shop out over 0.6 s and switches the shop off when the
    /// slide ends.
    /// </summary>
    public void ReturnToMenu()
    {
        mainMenuPanel.gameObject.SetActive(true);

        shopPanel.transform.DOMove(shopOutsidePos.transform.position, 0.6f).SetEase(Ease.InOutQuad).onComplete = () =>
        {
            shopPanel.gameObject.SetActive(false);
        };
        coinsParent.gameObject.SetActive(false);

        carsReturnButton.DOKill();
        sfxSource.PlayOneShot(click);
        carsReturnButton.transform.localScale = Vector2.one;
        carsReturnButton.transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.2f, 10, 1);
    }

    /// <summary>
    /// Rebuilds the list before the shop becomes visible, then slides it in from the outside anchor
    /// over 0.6 s.
    /// </summary>
    public void ShowCarShop()
    {
        UpdateShopList();

        shopPanel.transform.position = shopOutsidePos.transform.position;
        shopPanel.gameObject.SetActive(true);
        shopPanel.transform.DOMove(shopInsidePos.transform.position, 0.6f).SetEase(Ease.InOutQuad);

        carsButton.DOKill();
        sfxSource.PlayOneShot(click);
        carsButton.transform.localScale = Vector2.one;
        carsButton.transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.2f, 10, 1);
    }

    /// <summary>
    /// An unbought car with a price goes through TryConfirmPurchase. On success it is marked bought
    /// and selected; on failure a "You need N coins." message floats over the button. A free or
    /// owned car is simply selected. The list is redrawn in every case so the backgrounds match the
    /// new state.
    /// </summary>
    public void ClickCarButton(int index)
    {
        if (index < 0 || index >= carButtons.Count)
        {
            return;
        }

        var button = carButtons[index];
        var selectedCar = CurrentCarManager.Instance.avaialableCars[index];
        if (!selectedCar.wasBought && selectedCar.cost > 0)
        {
            if (CurrentCarManager.Instance.TryConfirmPurchase(selectedCar.cost))
            {
                CurrentCarManager.Instance.SetCarBought(index, true);

                sfxSource.PlayOneShot(carparked);
                button.DOKill();
                CurrentCarManager.Instance.carIndex = index;
                button.GetComponent<AudioSource>().Play();
                button.transform.localScale = Vector2.one;
                button.transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.2f, 10, 1);
            }
            else
            {
                ShowMessageUI("You need " + selectedCar.cost + " coins.", button.transform, button.transform.position);
            }

            UpdateShopList();
        }
        else
        {
            CurrentCarManager.Instance.carIndex = index;
            button.DOKill();
            button.GetComponent<AudioSource>().Play();
            button.transform.localScale = Vector2.one;
            button.transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.2f, 10, 1);
            UpdateShopList();
        }
    }

    /// <summary>
    /// Besides swapping the sprite, this sets AudioListener.volume to 1 or 0 for the whole game.
    /// </summary>
    private void UpdateMusicButton()
    {
        musicButton.sprite = musicOn ? this.musicOnSprite : this.musicOffSprite;
        if (musicOn)
        {
            AudioListener.volume = 1f;
            return;
        }
        AudioListener.volume = 0f;
    }

    /// <summary>
    /// The new state is saved as "Audio" (1 or 0), which InitializeGame reads on the next start.
    /// </summary>
    public void SwitchMusic()
    {
        musicOn = !musicOn;
        UpdateMusicButton();
        musicButton.DOKill();
        musicButton.GetComponent<AudioSource>().Play();
        musicButton.transform.localScale = Vector2.one;
        musicButton.transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.2f, 10, 1);

        PlayerPrefs.SetInt("Audio", musicOn ? 1 : 0);
    }
    #endregion

    /// <summary>
    /// Every platform access in this class goes through this method, so it depends on LevelSettings
    /// having summoned a level.
    /// </summary>
    public GameLevel GetCurrentPlatform()
    {
        return LevelSettings.Instance.lastGameObject;
    }

    int currentParkingPoints;

    /// <summary>
    /// The order matters. The saved level is summoned before SetActiveLevel, which reads
    /// GetCurrentPlatform and skips LoadNextLevel for startLevel. levelMultiplyer counts completed
    /// passes through the definitions; for example, startLevel 23 with 10 levels gives 23 / 10 + 1
    /// = 3. The method ends on the non-animated main menu.
    /// </summary>
    public void InitializeGame()
    {
        currentParkingPoints = 0;

        var audio = PlayerPrefs.GetInt("Audio", 1);
        this.musicOn = audio > 0;
        UpdateMusicButton();

        // The skybox is given a copy, so runtime changes to it do not edit the skyboxMaterial
        // asset.
        RenderSettings.skybox = new Material(skyboxMaterial);

        startLevel = PlayerPrefs.GetInt("Level", 0);
        LevelSettings.Instance.SummonLevelAtPosition(startLevel);

        currentGameLevel = startLevel % LevelSettings.Instance.levels.Count;

        source = gameObject.GetComponent<AudioSource>();

        isCameraMoving = false;

        winPanel.SetActive(false);
        losePanel.SetActive(false);
        continuePanel.SetActive(false);
        SetLight(0);

        LevelSettings.Instance.levelMultiplyer = startLevel / LevelSettings.Instance.levels.Count + 1;

        SetActiveLevel(startLevel, false, startLevel);

        fadeInScreen.gameObject.SetActive(false);

        parkPanel.gameObject.SetActive(false);
        parkText.gameObject.SetActive(false);

        signFirstPos = parkPanel.transform.localPosition;

        carsParked.Clear();

        ShowMainMenu();
    }

    void Start()
    {
        InitializeGame();
    }

    /// <summary>
    /// Restarts from the first stage of the current group of three; for example, activeLevel 7
    /// becomes 6 and level 5 becomes 3. The level is rebuilt without a camera tween, and the lose
    /// panel fades out.
    /// </summary>
    IEnumerator RestartGameRoutine()
    {
        // Logs the restart under the displayed level number, currentLevel / 3 + 1.
        GameLog.LogLevelEvent(GAME_EVENT.RESTART, LevelSettings.Instance.currentLevel / 3 + 1);
        LevelSettings.Instance.DeleteAllLevels();

        carsParked.Clear();

        Debug.Log("Reset game!");

        if (onGameRestart != null)
        {
            onGameRestart.Invoke();
        }

        FlashFadeIn(new Color(1, 1, 1), 2, 1);

        int correctActiveLevel = (activeLevel / 3) * 3;
        activeLevel = correctActiveLevel;
        currentGameLevel = activeLevel;

        SetActiveLevel(activeLevel, false, currentGameLevel, false, true);
        LevelSettings.Instance.levelMultiplyer = activeLevel / LevelSettings.Instance.levels.Count + 1;

        replayButton.DOKill();
        replayButton.GetComponent<AudioSource>().Play();
        replayButton.transform.localScale = Vector2.one;
        replayButton.transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.2f, 10, 1);

        losePanel.transform.DOKill();
        losePanel.GetComponent<CanvasGroup>().alpha = 1;
        losePanel.GetComponent<CanvasGroup>().DOFade(0, 0.4f).onComplete = () =>
        {
            losePanel.SetActive(false);
            this.settingsButton.gameObject.SetActive(true);
        };
        // gamePaused, set by the lose flow, stays true for another 0.2 s after the rebuild before
        // input resumes.
        yield return new WaitForSeconds(0.2f);
        winPanel.SetActive(false);
        gamePaused = false;
        this.currentParkingPoints = 0;
    }

    public void RestartGame()
    {
        StartCoroutine(RestartGameRoutine());
    }

    /// <summary>
    /// Acts only when a reward or interstitial ad is loaded. The second callback passed leads to
    /// ContinueGame and the third to RestartGame, each run 0.1 s later through the Delay coroutine.
    /// </summary>
    public void WhatchVideo()
    {
        if (GlobalAdsService.GlobalAds.IsRewardAdLoaded || GlobalAdsService.GlobalAds.IsInterstitialAdLoaded)
        {
            isTapDown = false;
            this.currentParkingPoints = 0;

            GlobalAdsService.GlobalAds.ShowRewardOrInterAd(null, () =>
            {
                StartCoroutine(this.Delay(0.1f, () =>
                {
                    this.ContinueGame();
                }));
            }, () =>
            {
                StartCoroutine(this.Delay(0.1f, () =>
                {
                    this.RestartGame();
                }));
            });
        }
    }

    /// <summary>
    /// Runs callback once after time seconds, measured in scaled time.
    /// </summary>
    private IEnumerator Delay(float time, Action callback)
    {
        yield return new WaitForSeconds(time);
        callback();
    }

    float lastAdClick;

    /// <summary>
    /// Keeps the current layout and parked cars, refills carCount to maxCards, hides the win, lose
    /// and continue panels and unpauses. A movable platform also gets AddPlatform.
    /// </summary>
    public void ContinueGame()
    {
        isTapDown = false;
        this.currentParkingPoints = 0;

        lastAdClick = Time.time;
        FlashFadeIn(new Color(1, 1, 1), 2, 1);

        winPanel.SetActive(false);

        losePanel.transform.DOKill();
        losePanel.GetComponent<CanvasGroup>().alpha = 1;
        losePanel.GetComponent<CanvasGroup>().DOFade(0, 0.4f).onComplete = () =>
        {
            losePanel.SetActive(false);
            this.settingsButton.gameObject.SetActive(true);
        };
        gamePaused = false;
        continuePanel.SetActive(false);

        if(GetCurrentPlatform().movablePlatform)
        {
            this.GetCurrentPlatform().AddPlatform();
        }

        carCount = maxCards;
        carCountText.text = carCount.ToString();


        adButton.DOKill();
        adButton.GetComponent<AudioSource>().Play();
        adButton.transform.localScale = Vector2.one;
        adButton.transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.2f, 10, 1);
    }

    /// <summary>
    /// Blends the sky over 1.2 s toward the next entries of topColors and bottomColors. _progress
    /// falls from 1 to 0, so Lerp(target, old, progress) starts at the old color and ends at the
    /// target. Entries from topColors go to "_BottomColor" and entries from bottomColors to
    /// "_TopColor".
    /// </summary>
    IEnumerator TriggerSkyboxColorChange()
    {
        float _flashAnimTimeDuration = 1.2f;
        float _flashAnimTime = _flashAnimTimeDuration;
        Color _oldColorTop = Sky.GetColor("_BottomColor");
        Color _oldColorBottom = Sky.GetColor("_TopColor");

        this.skyboxColorTop = this.topColors[skyBoxColorIndex];
        this.skyboxColorBottom = this.bottomColors[skyBoxColorIndex];

        while (_flashAnimTime > 0.0f)
        {
            _flashAnimTime -= Time.deltaTime;
            float _progress = _flashAnimTime / _flashAnimTimeDuration;

            Sky.SetColor("_BottomColor", Color.Lerp(this.skyboxColorTop, _oldColorTop, _progress));

            Sky.SetColor("_TopColor", Color.Lerp(this.skyboxColorBottom, _oldColorBottom, _progress));
            yield return null;
        }

        // Writes the exact targets, because the last loop frame can end with _progress below zero.
        Sky.SetColor("_BottomColor", this.skyboxColorTop);
        Sky.SetColor("_TopColor", this.skyboxColorBottom);

        // Moves to the next color pair and wraps; with 4 colors, index 3 becomes 0.
        this.skyBoxColorIndex++;
        this.skyBoxColorIndex %= this.topColors.Count;
    }

    /// <summary>
    /// Builds the level state for index lvl and saves it first. gameContinue destroys the cars,
    /// resummons the trains and returns before the camera step. loadLevelDebug forces LevelSettings
    /// to lvl. interpolateCamPos tweens the camera and adds back-queue cars. Every path rebuilds
    /// the visible queue, counters, tracks, parking flags and lights.
    /// </summary>
    private void SetActiveLevel(int lvl, bool interpolateCamPos, int levelNumber, bool gameContinue = false, bool loadLevelDebug = false)
    {
        PlayerPrefs.SetInt("Level", lvl);

        this.currentParkingPoints = 0;
        carsParked.Clear();

        // Level 0 keeps the current sky colors.
        if(lvl > 0)
        {
            StartCoroutine(this.TriggerSkyboxColorChange());
        }

        if (loadLevelDebug == false)
        {
            if (gameContinue == false)
            {
                // startLevel was already summoned by InitializeGame, so only other levels above 0
                // load the next level here.
                if (lvl > 0 && lvl != startLevel)
                {
                    LevelSettings.Instance.LoadNextLevel();
                }
            }
            else
            {

                foreach (var presentCar in presentCars)
                {
                    if (presentCar != null)
                    {
                        Destroy(presentCar.gameObject, 0.1f);
                    }
                }
                LevelSettings.Instance.ResummonTrains();
            }
        }
        else
        {
            foreach (var presentCar in presentCars)
            {
                if (presentCar != null)
                {
                    Destroy(presentCar.gameObject, 0.1f);
                }
            }

            // currentLevel is set one below lvl before LoadNextLevel is asked for the next level.
            LevelSettings.Instance.currentLevel = lvl - 1;
            LevelSettings.Instance.LoadNextLevel();
        }

        isTapDown = false;

        GetCurrentPlatform().carQueue.Clear();
        foreach (Transform item in carQueueParent)
        {
            Destroy(item.gameObject);
        }
        queueIteration = 0;

        // Stages are grouped by three for display: lvl 0 to 2 show "Level 1", and lvl 5 shows
        // "Level 2".
        levelInfoText.text = "Level " + ((lvl / 3) + 1).ToString();

        LevelSettings.Instance.levelMultiplyer = lvl / LevelSettings.Instance.levels.Count + 1;

        activeLevel = lvl;
        parkingsSecured = 0;
        carsInLevel = 0;

        // Resets the progress bar for this stage of the group (0, 1 or 2).
        LevelInfoManager.Instance.ReportProgress(activeLevel % 3, 0);
        carCount = maxCards;

        for (int i = 0; i < GetCurrentPlatform().carQueue.Count; i++)
        {
            Destroy(GetCurrentPlatform().carQueue[i]);
        }

        GetCurrentPlatform().carQueue.Clear();

        // Fills the visible queue with one car of the selected model per start position. The last
        // one fixes initialCarSpawn, and CarQueue's first run reads element 1, so at least two
        // positions are needed.
        for (int i = 0; i < GetCurrentPlatform().carStartQueuePositions.Length; i++)
        {
            GameObject queueCar = Instantiate(CurrentCarManager.Instance.GetCurrentCarPrefab(), GetCurrentPlatform().carStartQueuePositions[i].position,
                  GetCurrentPlatform().carStartQueuePositions[i].rotation, carQueueParent);

            GetCurrentPlatform().carQueue.Add(queueCar);
        }

        initialCarSpawn = GetCurrentPlatform().carQueue[GetCurrentPlatform().carQueue.Count - 1].transform.position;

        carCountText.text = carCount.ToString();
        // Level 0 only resets the timer; other levels reached with a camera tween also get the
        // decorative back queue.
        if (lvl == 0)
        {
            timeInGame = 0;
        }
        else if (interpolateCamPos)
        {
            foreach (var item in GetCurrentPlatform().carsBackQueue)
            {
                var backCar = Instantiate(CurrentCarManager.Instance.GetCurrentCarPrefab(), item.position, item.rotation, carQueueParent);
                backQueue.Add(backCar);
            }
        }

        GetCurrentPlatform().ResetPlatform();

        // Uses the no-exit meshes on the third stage of each group, for example activeLevel 2, 5
        // or 8.
        if ((activeLevel + 1) % 3 == 0)
        {
            GetCurrentPlatform().platfromMeshFilter.mesh = GetCurrentPlatform().platformNoExitMesh;
            GetCurrentPlatform().streetmMeshFilter.mesh = GetCurrentPlatform().streetNoExitMesh;
            Debug.Log("No exit platform!");
        }

        for (int i = 0; i < GetCurrentPlatform().tracks.Length; i++)
        {
            GetCurrentPlatform().tracks[i].isTaken = false;
            GetCurrentPlatform().tracks[i].isHeadedTo = false;
        }

        // Spaces beyond the level's numberOfParkings start marked taken; with 5 spaces and 3
        // parkings, indices 3 and 4 are taken. The count comes from LevelSettings.currentLevel,
        // not from lvl.
        for (int i = 0; i < GetCurrentPlatform().parkingSpaces.Length; i++)
        {
            GetCurrentPlatform().parkingSpaces[i].GetComponent<RailTrack>().isTaken = false;
            GetCurrentPlatform().parkingSpaces[i].GetComponent<RailTrack>().isHeadedTo = false;

            if (i >= LevelSettings.Instance.levels[LevelSettings.Instance.currentLevel % LevelSettings.Instance.levels.Count].numberOfParkings)
            {
                GetCurrentPlatform().parkingSpaces[i].GetComponent<RailTrack>().isTaken = true;
            }
        }

        foreach (var track in GetCurrentPlatform().tracks)
        {
            track.GetComponent<Renderer>().material = parkingMaterial;
        }

        SetLight(0);

        timeInGame = 0;

        foreach (var ragdoll in ragdolls)
        {
            Destroy(ragdoll.gameObject, 0.1f);
        }

        foreach (Transform item in ragdollParent)
        {
            Destroy(item.gameObject);
        }

        // A continue keeps the camera where it is and does not mark the level as visited.
        if (gameContinue)
        {
            return;
        }

        if (interpolateCamPos == false)
        {
            Camera.main.transform.position = GetCurrentPlatform().cameraPos.position;
            Camera.main.transform.rotation = GetCurrentPlatform().cameraPos.rotation;
        }
        else
        {

            isCameraMoving = true;
            Camera.main.transform.DOMove(GetCurrentPlatform().cameraPos.position, 1);
            // The back-queue cars exist only until the camera reaches the new platform.
            Camera.main.transform.DORotateQuaternion(GetCurrentPlatform().cameraPos.rotation, 1).onComplete = () =>
            {
                isCameraMoving = false;

                foreach (var backCar in backQueue)
                {
                    if (backCar != null)
                    {
                        Destroy(backCar.gameObject);
                    }
                }
                backQueue.Clear();
            };
        }

        // lvl is clamped to the last entry, so with 10 entries lvl 15 marks index 9.
        LevelSettings.Instance.levelsVisited[lvl >= LevelSettings.Instance.levelsVisited.Count ? LevelSettings.Instance.levelsVisited.Count - 1 : lvl] = true;
    }

    /// <summary>
    /// Green flash, pause, then the continue panel drops from topPosition to the center with a
    /// bounce.
    /// </summary>
    void LevelCleared()
    {
        FlashFadeIn(Color.green, 2, 1);

        gamePaused = true;

        losePanel.SetActive(false);
        winPanel.SetActive(false);
        continuePanel.SetActive(true);
        continuePanel.transform.position = topPosition.position;
        continuePanel.transform.DOKill();
        continuePanel.transform.DOMove(centerPosition.transform.position, 0.7f).SetEase(Ease.OutBounce).onComplete = () =>
        {
        };

        currentParkingPoints = 0;
    }

    /// <summary>
    /// After 3 s, resets activeLevel and currentGameLevel to 0 and shows the win panel while
    /// paused. The level objects are not rebuilt here.
    /// </summary>
    IEnumerator WinWholeGame()
    {
        yield return new WaitForSeconds(3);

        this.currentParkingPoints = 0;

        FlashFadeIn(new Color(0, 1, 0), 2, 1);

        currentGameLevel = 0;
        activeLevel = 0;

        losePanel.transform.DOKill();
        losePanel.GetComponent<CanvasGroup>().alpha = 1;
        losePanel.GetComponent<CanvasGroup>().DOFade(0, 0.4f).onComplete = () =>
        {
            losePanel.SetActive(false);
        };
        continuePanel.SetActive(false);
        winPanel.transform.position = topPosition.position;
        winPanel.gameObject.SetActive(true);
        gamePaused = true;
        winPanel.transform.DOMove(centerPosition.transform.position, 0.7f).SetEase(Ease.OutBounce);
    }

    /// <summary>
    /// Static count of losses, kept across scene reloads. An interstitial is shown at the third
    /// loss or later once one is loaded, and the count then restarts at 0.
    /// </summary>
    static int s_timeToInter = 0;
    
    /// <summary>
    /// Red flash, pause and a hidden settings button, then after 2 s the lose panel fades in at the
    /// center over 0.8 s.
    /// </summary>
    IEnumerator LoseGameRoutine()
    {
        
        FlashFadeIn(new Color(1, 0, 0), 2, 1);
        gamePaused = true;
        currentParkingPoints = 0;
        settingsButton.gameObject.SetActive(false);
        yield return new WaitForSeconds(2);

        continuePanel.SetActive(false);
        winPanel.SetActive(false);
        losePanel.transform.position = centerPosition.transform.position;
        losePanel.gameObject.SetActive(true);

        losePanel.transform.DOKill();
        losePanel.GetComponent<CanvasGroup>().alpha = 0;
        losePanel.GetComponent<CanvasGroup>().DOFade(1, 0.8f);
    }

    void LoseGame()
    {
        s_timeToInter++;
        if(s_timeToInter >= 3 && GlobalAdsService.GlobalAds.IsInterstitialAdLoaded)
        {
            s_timeToInter = 0;
            GlobalAdsService.GlobalAds.ShowInterstitialAd();
        }

        // Stops an earlier lose routine so two routines cannot both fade the panel.
        if (endLevelRoutine != null)
        {
            StopCoroutine(endLevelRoutine);
        }

        endLevelRoutine = LoseGameRoutine();
        StartCoroutine(endLevelRoutine);
    }

    /// <summary>
    /// Over five steps 0.5 s apart, takes parked cars from the end of carsParked and sends each
    /// along the shared endPath. Node 0 of endPath is first set to the last node of that car's
    /// track. The check carIndex &gt; 0 leaves index 0 in place; with 3 parked cars, steps 1 and 2
    /// move indices 2 and 1.
    /// </summary>
    private IEnumerator MoveParkedCars()
    {
        GameObject lastCarParked = null;

        for (int step = 1; step <= 5; step++)
        {
            int carIndex = carsParked.Count - step;

            if (carIndex > 0 && carIndex < carsParked.Count)
            {
                lastCarParked = carsParked[carIndex];

                GetCurrentPlatform().endPath.nodes[0] = lastCarParked.GetComponent<TracksMovement>().track.nodes[lastCarParked.GetComponent<TracksMovement>().track.nodes.Length - 1];
                lastCarParked.GetComponent<TracksMovement>().track = GetCurrentPlatform().endPath;
                lastCarParked.GetComponent<TracksMovement>().RestartCarMovement();
            }

            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Clears a stage. The third stage of a group flies the platform away, logs the pass and
    /// advances the rating counter; other stages drive the parked cars out. Then it pauses,
    /// explodes the non-car trains, waits waitTimeLevel, clears cars and ragdolls, and builds
    /// newActiveLevel with a camera tween.
    /// </summary>
    private IEnumerator WinGame(bool isFinal = false)
    {
        var ground = GetCurrentPlatform().platform.GetComponent<GroundBehaviour>();

        if (ground != null)
        {
            if (GetCurrentPlatform().movablePlatform)
            {
                // A movable platform's ground is reset before the level is left.
                ground.ResetGround();
            }
        }

        if ((activeLevel + 1) % 3 == 0)
        {
            GetCurrentPlatform().FlyThePlatformAway();
            // The logged level is the saved index over three plus one; a saved 8 logs 3.
            GameLog.LogLevelEvent(GAME_EVENT.PASSLEVEL, PlayerPrefs.GetInt("Level") / 3 + 1);
            RateUsSystem.RateUS.NextCountToRate();
        }
        else
        {
            StartCoroutine(this.MoveParkedCars());
        }

        gamePaused = true;
        FlashFadeIn(new Color(1, 1, 1), 2, 1);

        isFinal = true;

        if (isFinal)
        {
            foreach (var item in GetCurrentPlatform().trains)
            {
                if (!item.isCar)
                {
                    Instantiate(item.isLoco ? locoRagdoll : cartRagdoll, item.transform.position, item.transform.rotation, ragdollParent);
                    item.gameObject.SetActive(false);
                    Destroy(Instantiate(explosionPrefab, item.transform.position, item.transform.rotation, ragdollParent), 3);
                }
            }

            sfxSource.PlayOneShot(boom);
        }

        yield return new WaitForSeconds(isFinal ? waitTimeLevel : waitTimeLevel);

        SetLight(0);
        timeInGame = 0;

        foreach (var presentCar in presentCars)
        {
            if (presentCar != null)
            {
                Destroy(presentCar.gameObject, 0.1f);
            }
        }

        foreach (GameObject ragdoll in ragdolls)
        {
            Destroy(ragdoll.gameObject, 0.1f);
        }

        foreach (RailTrack track in GetCurrentPlatform().tracks)
        {
            track.GetComponent<Renderer>().material = parkingMaterial;
        }

        activeLevel = newActiveLevel;
        // The next level is built with interpolateCamPos true, which also adds the back queue.
        SetActiveLevel(activeLevel, true, currentGameLevel);
        gamePaused = false;

        // Debris under ragdollParent stays for 1.5 s after the next level is built and is then
        // destroyed.
        yield return new WaitForSeconds(1.5f);

        foreach (Transform item in ragdollParent)
        {
            Destroy(item.gameObject);
        }
    }

    #region Car Movement

    /// <summary>
    /// Handles a car's onCrash event. It frees the car's target track, spends one car from
    /// carCount, replaces the car with a tinted ragdoll and an explosion, shakes the camera and
    /// flashes red. LoseGame is called when no cars remain.
    /// </summary>
    private void OnCarCrashed(TracksMovement carMovement)
    {
        isCarWaiting = false;
        isCarDriving = false;

        carMovement.gameObject.GetComponentInChildren<Animator>().SetTrigger("Death");
        carMovement.GetComponent<Rigidbody>().AddExplosionForce(1000, carMovement.gameObject.transform.position, 1, 3);

        // The car is no longer driving, so the engine loop in Update can stop when none remain.
        carsInLevel--;

        playerCamera.transform.DOShakePosition(0.5f, 0.2f);
        carCount--;
        carCountText.text = carCount.ToString();

        carCountText.transform.localScale = Vector3.one;
        carCountText.transform.DOKill();
        carCountText.transform.DOPunchScale(new Vector3(0.06f, 0.06f, 0.06f), 0.5f, 10, 1);

        var ragdoll = Instantiate(carRagdoll, carMovement.transform.position, carMovement.transform.rotation);
        // Parenting and then unparenting leaves the ragdoll at the scene root, outside
        // ragdollParent; it is tracked in ragdolls and destroyed with that list.
        ragdoll.transform.SetParent(transform);
        ragdoll.transform.SetParent(null);
        var childs = ragdoll.GetComponentsInChildren<Rigidbody>();
        foreach (var item in ragdoll.GetComponentsInChildren<RagdollBit>())
        {
            item.SetStartColor(CurrentCarManager.Instance.GetCurrentCarDefinition().destroyColor);
        }

        // Clearing both flags lets the next car be sent to this track.
        GetCurrentPlatform().tracks[carMovement.parkingSpaceIndex].isHeadedTo = false;
        GetCurrentPlatform().tracks[carMovement.parkingSpaceIndex].isTaken = false;

        var expl = Instantiate(explosionPrefab, carMovement.transform.position, carMovement.transform.rotation, ragdollParent);
        Destroy(expl, 3);

        foreach (var child in childs)
        {
            child.AddExplosionForce(explosionForce, carMovement.gameObject.transform.position, 1, 3);
        }

        FlashFadeIn(Color.red, 0.4f, 1);

        Destroy(carMovement.gameObject);

        ragdolls.Add(ragdoll);

        sfxSource.PlayOneShot(boom);

        // Destroy is deferred to the end of the frame, so the handlers are dropped now to keep any
        // further crash report from this car from running again.
        carMovement.onCrash = null;

        // Stops any tween running on the platform when a car crashes.
        GetCurrentPlatform().platform.transform.DOKill();

        if (carCount <= 0)
        {
            LoseGame();
        }

        this.currentParkingPoints = 0;
    }

    /// <summary>
    /// Sets the full-screen image to bgColor at initialAlpha, fades it to 0 over time and hides it
    /// at the end. DOKill makes a new flash replace one that is still running.
    /// </summary>
    public void FlashFadeIn(Color bgColor, float time, float initialAlpha = 1)
    {
        fadeInScreen.color = new Color(bgColor.r, bgColor.g, bgColor.b, initialAlpha);
        fadeInScreen.gameObject.SetActive(true);
        fadeInScreen.DOKill();
        fadeInScreen.DOFade(0, time).onComplete = () => { fadeInScreen.gameObject.SetActive(false); };
    }

    /// <summary>
    /// Starts the stage-clear flow. The U key also calls it.
    /// </summary>
    public void FinishParking()
    {
        newActiveLevel = activeLevel + 1;
        GetCurrentPlatform().AnimatePlatform();
        if (winLevelRoutine != null)
        {
            StopCoroutine(winLevelRoutine);
        }

        winLevelRoutine = WinGame();
        StartCoroutine(winLevelRoutine);
    }

    /// <summary>
    /// Handles a car's finishedMovement event. The track is marked taken with the parking material,
    /// and the car is parented to it and made kinematic so it stays put. The parking then counts
    /// toward the level's quota. Progress is computed before the increment: with 2 secured and 4
    /// needed, it is (2 + 1) / 4 = 0.75.
    /// </summary>
    private void OnCarFinished(TracksMovement carMovement)
    {
        isCarDriving = false;

        carsInLevel--;

        GetCurrentPlatform().tracks[carMovement.parkingSpaceIndex].GetComponent<Renderer>().material = parkingTaken;

        carMovement.gameObject.transform.parent = GetCurrentPlatform().tracks[carMovement.parkingSpaceIndex].gameObject.transform;
        carMovement.gameObject.GetComponent<Rigidbody>().isKinematic = true;
        carMovement.gameObject.GetComponentInChildren<Animator>().SetTrigger("Death");
        sfxSource.PlayOneShot(carparked, 0.7f);
        GetCurrentPlatform().tracks[carMovement.parkingSpaceIndex].isHeadedTo = false;
        GetCurrentPlatform().tracks[carMovement.parkingSpaceIndex].isTaken = true;

        carsParked.Add(carMovement.gameObject);


        float progress = (parkingsSecured + 1) / (float)LevelSettings.Instance.levels[LevelSettings.Instance.currentLevel % LevelSettings.Instance.levels.Count].numberOfParkings;

        parkingsSecured++;

        var carPos = carMovement.gameObject.transform.localPosition;
        // Puts the parked car at a fixed local height on its track.
        carPos.y = 2.699999f;
        carMovement.gameObject.transform.localPosition = carPos;

        SetLight(0);

        // Reaching the quota starts FinishParking before progress is reported, so the bar's final
        // 1 is reported after the win routine has started.
        if (parkingsSecured >= LevelSettings.Instance.levels[LevelSettings.Instance.currentLevel % LevelSettings.Instance.levels.Count].numberOfParkings)
        {
            FinishParking();
        }

        LevelInfoManager.Instance.ReportProgress(activeLevel % 3, progress);

        isCarWaiting = false;
    }
    #endregion

    /// <summary>
    /// Does nothing when no track is free. Otherwise it places a car of the selected model at
    /// carStartPos, at the scene root, and records it in presentCars. The caller then calls
    /// DriveCar, which reads currentCar.
    /// </summary>
    private void SpawnCar()
    {
        if (GetCurrentPlatform().GetEmptyTrack() == -1)
        {
            Debug.Log("No empty track!");
            return;
        }

        currentCar = Instantiate(CurrentCarManager.Instance.GetCurrentCarPrefab(), GetCurrentPlatform().carStartPos.transform.position, GetCurrentPlatform().carStartPos.transform.rotation);
        currentCar.transform.SetParent(transform);
        currentCar.transform.SetParent(null);
        presentCars.Add(currentCar);
        isCarWaiting = true;
    }

    /// <summary>
    /// Subscribes the finish and crash handlers, then asks for a free track again and gives the car
    /// that track and index. The track is marked isHeadedTo until the car finishes or crashes. The
    /// visible queue then advances through a fresh CarQueue run.
    /// </summary>
    private void DriveCar()
    {
        isCarDriving = true;
        carsInLevel++;

        currentCarMovement = currentCar.GetComponent<TracksMovement>();
        currentCarMovement.finishedMovement += OnCarFinished;
        currentCarMovement.onCrash += OnCarCrashed;

        var emptySpace = GetCurrentPlatform().GetEmptyTrack();

        if (emptySpace == -1)
        {
            Debug.Log("No empty track!");
            return;
        }

        currentCarMovement.track = GetCurrentPlatform().tracks[emptySpace];
        currentCarMovement.parkingSpaceIndex = emptySpace;
        GetCurrentPlatform().tracks[emptySpace].isHeadedTo = true;

        if (queueRoutine != null)
        {
            StopCoroutine(queueRoutine);
        }

        queueRoutine = CarQueue();
        StartCoroutine(queueRoutine);
    }

    /// <summary>
    /// Shifts the visible queue by one car and keeps its length. With [A,B,C], the first run
    /// removes B, slides A to initialCarSpawn and then appends D, giving [A,C,D]. The next run
    /// removes A, slides C and appends E, giving [C,D,E].
    /// </summary>
    private IEnumerator CarQueue()
    {
        var lastCar = GetCurrentPlatform().carQueue[0];

        if (queueIteration > 0)
        {
            lastCar = GetCurrentPlatform().carQueue[0];
            if (GetCurrentPlatform().carQueue.Count > 1)
            {
                GetCurrentPlatform().carQueue[1].transform.DOKill();
                GetCurrentPlatform().carQueue[1].transform.DOMove(initialCarSpawn, 0.25f);
                GetCurrentPlatform().carQueue.Remove(lastCar);
                Destroy(lastCar);
            }
        }
        else
        {
            lastCar = GetCurrentPlatform().carQueue[1];
            GetCurrentPlatform().carQueue.Remove(lastCar);
            Destroy(lastCar);

            GetCurrentPlatform().carQueue[0].transform.DOMove(initialCarSpawn, 0.25f);
        }

        queueIteration++;

        yield return new WaitForSeconds(0.25f);

        // The new car appears at the first start position but uses the rotation of the last one.
        var queueCar = Instantiate(CurrentCarManager.Instance.GetCurrentCarPrefab(), GetCurrentPlatform().carStartQueuePositions[0].position,
                GetCurrentPlatform().carStartQueuePositions[GetCurrentPlatform().carStartQueuePositions.Length - 1].rotation, carQueueParent);

        GetCurrentPlatform().carQueue.Add(queueCar);
    }

    /// <summary>
    /// Type 0 gives a red light and spotlight, and type 1 gives green; any other value changes
    /// nothing.
    /// </summary>
    private void SetLight(int type)
    {
        if (type == 0)
        {
            greenLight.DisableKeyword("_EMISSION");
            redLight.EnableKeyword("_EMISSION");

            GetCurrentPlatform().spotlight.color = Color.red;
        }

        if (type == 1)
        {
            greenLight.EnableKeyword("_EMISSION");
            redLight.DisableKeyword("_EMISSION");

            GetCurrentPlatform().spotlight.color = Color.green;
        }
    }

    /// <summary>
    /// Formats timeInGame as mm:ss. Rounding can produce 60 seconds: 119.6 s gives 1 minute and 60
    /// seconds, which is carried over to show "02:00".
    /// </summary>
    private void UpdateTimer()
    {
        int minutes = Mathf.FloorToInt(timeInGame / 60f);
        int seconds = Mathf.RoundToInt((timeInGame % 60f));

        if (seconds == 60)
        {
            seconds = 0;
            minutes += 1;
        }

        timer.text = minutes.ToString("00") + ":" + seconds.ToString("00");
    }

    /// <summary>
    /// The eleventh press adds 10000 points and restarts the count.
    /// </summary>
    public void ShopLogoPress()
    {
        shopClicks++;

        if (shopClicks > 10)
        {
            shopClicks = 0;

            shopImage.transform.localScale = Vector3.one;
            shopImage.transform.DOKill();
            shopImage.transform.DOPunchScale(new Vector3(0.06f, 0.06f, 0.06f), 0.5f, 10, 1);

            Debug.Log("Add Money");
            CurrentCarManager.Instance.points += 10000;
        }
    }

    /// <summary>
    /// The eleventh press wipes the player's progress through ResetPlayer and restarts the count.
    /// </summary>
    public void LogoPress()
    {
        logoClicks++;

        if (logoClicks > 10)
        {
            logoClicks = 0;

            logoImage.transform.localScale = Vector3.one;
            logoImage.transform.DOKill();
            logoImage.transform.DOPunchScale(new Vector3(0.06f, 0.06f, 0.06f), 0.5f, 10, 1);

            Debug.Log("Reset Game");

            ResetPlayer();
        }
    }

    /// <summary>
    /// Resets the saved level and the "Bolt" key, selects car 0, restores StartingMoney and clears
    /// bought cars. The level now on screen is left as it is.
    /// </summary>
    public void ResetPlayer()
    {
        PlayerPrefs.SetInt("Level", 0);
        PlayerPrefs.SetInt("Bolt", 0);
        CurrentCarManager.Instance.carIndex = 0;
        CurrentCarManager.Instance.points = CurrentCarManager.StartingMoney;

        CurrentCarManager.Instance.ResetBoughtCars();
    }

    /// <summary>
    /// The Y and U keys run before any gate. After that, input waits for the game to be unpaused,
    /// the camera still and the menu hidden, and a pointer over UI cancels the tap. While the tap
    /// is held, a car spawns when one is left, the throttle has passed and a track is free. For
    /// example, with spawnCarEvery 0.3 and the last spawn at 5.0, nothing spawns until Time.time
    /// exceeds 5.3.
    /// </summary>
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Y))
        {
            this.ResetPlayer();
        }

        if(Input.GetKeyDown(KeyCode.U))
        {
            this.FinishParking();
        }

        if (gamePaused)
        {
            return;
        }

        if (isCameraMoving)
        {
            return;
        }

        if (mainMenuPanel.gameObject.activeSelf)
        {
            return;
        }

        // This check covers the mouse; the loop below checks each touch by finger id, since
        // touches need the id.
        if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
        {
            isTapDown = false;
            this.currentParkingPoints = 0;
            return;
        }

        foreach (Touch touch in Input.touches)
        {
            int id = touch.fingerId;
            if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(id))
            {
                isTapDown = false;
                this.currentParkingPoints = 0;
                return;
            }
        }

        // Keeps the looping source on this object playing only while cars are driving.
        if (carsInLevel > 0 && !source.isPlaying)
        {
            source.Play();
        }
        else if (carsInLevel <= 0 && source.isPlaying)
        {
            source.Stop();
        }

        timeInGame += Time.deltaTime;

        if(UnityEngine.Input.GetMouseButtonDown(0))
        {
            firstTap = Time.time;
            this.isTapDown = true;
            this.currentParkingPoints = 0;
        }

        if(UnityEngine.Input.GetMouseButtonUp(0))
        {
            this.isTapDown = false;
            this.currentParkingPoints = 0;
        }

        UpdateTimer();
        // The barricade is open exactly while the tap is held.
        GetCurrentPlatform().barricadeAnimator.SetBool("IsOpen", isTapDown);

        if (isTapDown)
        {
            SetLight(1);

            if (carCount <= 0)
            {
                return;
            }

            if (Time.time <= lastCarSpawn + spawnCarEvery)
            {
                return;
            }

            if (GetCurrentPlatform().GetEmptyTrack() == -1)
            {
                return;
            }
            lastCarSpawn = Time.time;
            SpawnCar();
            DriveCar();
        }
        else
        {
            SetLight(0);
        }
    }
}
