/*
 * Builds level instances from the LevelEntry list and spawns their trains. SummonLevelAtPosition
 * places a level at the origin. LoadNextLevel chains the next one onto the previous level's
 * nextLevelPos, so it needs lastGameObject from an earlier summon. Both set jump settings, the
 * visible track variant and parking spaces on the GameLevel, then call SummonTrainsForLevel, which
 * destroys the old trains and spawns new ones. loadedLevels, currentTrains and lastGameObject hold
 * the spawned objects between calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class LevelSettings : MonoBehaviour {
  static LevelSettings instance;

  bool destroyed;

  public static LevelSettings Instance {
    get {
      if (instance == null) {
        var sceneInstance = FindObjectOfType<LevelSettings>();
        if (sceneInstance != null && !sceneInstance.destroyed)
          instance = sceneInstance;
      }

      return instance;
    }
    private set => instance = value;
  }

  /// <summary>
  /// The clamp writes back into the LevelEntry, so the lowered height stays in the list.
  /// </summary>
  public static readonly float maxPlatformJumpHeight = 1.55f;

  public List<LevelEntry> levels = new List<LevelEntry>();
  [HideInInspector]
  [NonSerialized]
  public int currentLevel;
  [HideInInspector]
  [NonSerialized]
  public List<GameObject> currentTrains = new List<GameObject>();
  [HideInInspector]
  [NonSerialized]
  public List<bool> levelsVisited = new List<bool>();
  /// <summary>
  /// Level index to spawned level; SummonLevelAtPosition keys by the index modulo the level count,
  /// LoadNextLevel by currentLevel.
  /// </summary>
  private Dictionary<int, GameObject> loadedLevels = new Dictionary<int, GameObject>();
  [HideInInspector]
  [NonSerialized]
  public GameLevel lastGameObject;
  [HideInInspector]
  [NonSerialized]
  public int levelMultiplyer;
  [HideInInspector]
  [NonSerialized]
  public int trueLevelIndex;
  private GameLevel levelScript;

  private LevelEntry lastLevelInfo;

  public void SummonTrainsForLevel(GameLevel levelObject, LevelEntry levelInfo) {
    levelScript = levelObject;
    lastLevelInfo = levelInfo;
    // Each old train's audio is stopped before the object is destroyed.
    foreach (var train in currentTrains) {
      if (train != null) {
        var audioSource = train.GetComponent<AudioSource>();
        if (audioSource != null) {
          audioSource.Stop();
        }

        Destroy(train);
      }
    }

    currentTrains.Clear();

    var i = 0;

    var trainNumber = 0;

    // i counts train entries; only the locomotive of the first entry keeps its audio playing.
    foreach (var train in levelInfo.trains) {
      var startDelay = train.initialDelay;

      // With the saved car set to 5, trainNumber counts trains, so only the first train in the list
      // gets the hard prefabs.
      if (PlayerPrefs.GetInt("Car") == 5) {
        trainNumber++;
      }

      // The loop body runs once per entry, since j only takes the value 0.
      for (var j = 0; j < 1; j++) {
        var trainObject = Instantiate(trainNumber == 1 ? LevelReferences.Instance.hardTrainPrefab : LevelReferences.Instance.trainPrefab, Vector3.zero, Quaternion.identity, levelObject.activeElements.transform);
        var locomotive = trainObject.AddComponent<TrainCart>();
        locomotive.isMainLocomotive = true;
        trainObject.name = "Train";
        var trainScript = trainObject.GetComponent<Train>();
        locomotive.parentTrain = trainScript;
        // The spawn height depends on the track type: 5.6 for single, 6.4 for double, 4.95 for
        // triple.
        var yPos = 5.6f;

        if (train.trackType == LevelType.Single) {
          yPos = 5.6f;
        }

        if (train.trackType == LevelType.Double) {
          yPos = 6.4f;
        }

        if (train.trackType == LevelType.Triple) {
          yPos = 4.95f;
        }

        GameObject pickup = null;

        // A pickupType of -1 or one past the list end spawns the train without a pickup.
        if (train.pickupType > -1 && train.pickupType < LevelReferences.Instance.pickups.Count) {
          pickup = LevelReferences.Instance.pickups[train.pickupType];
        }

        // All returned parts go into currentTrains, so the next summon or DeleteAllLevels destroys
        // them.
        var trainParts = trainScript.InitializeTrain(train.numberOfCarts, trainNumber == 1 ? LevelReferences.Instance.hardTrainCartPrefab : LevelReferences.Instance.trainCartPrefab, levelObject.middlePos, yPos, train.normalDirection, train.trainSpeed, train.initialDelay, levelObject.activeElements.transform, pickup);
        currentTrains.AddRange(trainParts);
        var audio = trainObject.GetComponent<AudioSource>();

        // Every locomotive's audio is turned off, then switched back on only for the first entry.
        if (audio != null) {
          audio.enabled = false;
          audio.Stop();

          if (i == 0 && j == 0) {
            audio.enabled = true;
            audio.Play();
          }
        }

        startDelay += 0.2f;
      }

      i++;
    }
  }

  /// <summary>
  /// Destroys every tracked train, then the levels stored under keys 0 to 998, and resets
  /// currentLevel to 0.
  /// </summary>
  public void DeleteAllLevels() {
    var currentTrainsCount = currentTrains.Count;

    for (var i = 0; i < currentTrainsCount; i++) {
      Destroy(currentTrains[i].gameObject);
    }

    currentTrains.Clear();

    for (var i = 0; i < 999; i++) {
      GameObject value = null;
      loadedLevels.TryGetValue(i, out value);

      if (value != null) {
        loadedLevels.Remove(i);
        Destroy(value);
      }
    }

    loadedLevels.Clear();
    currentLevel = 0;
  }

  /// <summary>
  /// Repeats the last summon with the stored level script and info, so a level must have been
  /// summoned first.
  /// </summary>
  public void ResummonTrains() {
    SummonTrainsForLevel(levelScript, lastLevelInfo);
  }

  public void SummonLevelAtPosition(int levelIndex) {
    trueLevelIndex = levelIndex;
    var startPos = Vector2.zero;
    var startRot = Quaternion.identity;
    // The index wraps into the list; with 10 levels, index 12 uses entry 2.
    var info = levels[levelIndex % levels.Count];
    lastLevelInfo = info;
    currentLevel = levelIndex % levels.Count;
    // Parenting to this object and then to null leaves the new level at the scene root.
    var newLevel = Instantiate(LevelReferences.Instance.singlePlatform, startPos, startRot);
    newLevel.transform.SetParent(transform);
    newLevel.transform.SetParent(null);

    levelScript = newLevel.gameObject.GetComponent<GameLevel>();
    levelScript.movablePlatform = info.platformJumps;

    if (info.platformJumpHeight > maxPlatformJumpHeight) {
      info.platformJumpHeight = maxPlatformJumpHeight;
    }

    levelScript.platformJumpHeight = info.platformJumpHeight;
    levelScript.platformJumpTime = info.platformJumpTime;
    levelScript.jumpEaseType = info.jumpMovementType;
    levelScript.levelIndex = levelIndex % levels.Count;

    switch (info.levelType) {
      case LevelType.Single:
        levelScript.singleTrack.gameObject.SetActive(true);
        levelScript.doubleTrack.gameObject.SetActive(false);
        levelScript.tripleTrack.gameObject.SetActive(false);
        break;

      case LevelType.Double:
        levelScript.singleTrack.gameObject.SetActive(false);
        levelScript.doubleTrack.gameObject.SetActive(true);
        levelScript.tripleTrack.gameObject.SetActive(false);
        break;

      case LevelType.Triple:
        levelScript.singleTrack.gameObject.SetActive(false);
        levelScript.doubleTrack.gameObject.SetActive(false);
        levelScript.tripleTrack.gameObject.SetActive(true);
        break;
    }

    // The level must have at least 20 parking spaces; with numberOfParkings 10, spaces 0 to 9 are
    // active.
    for (var i = 0; i < 20; i++) {
      levelScript.parkingSpaces[i].SetActive(i < info.numberOfParkings);
    }

    // Dictionary.Add throws if a level is already stored under this index.
    loadedLevels.Add(levelIndex % levels.Count, newLevel);
    SummonTrainsForLevel(levelScript, info);
    lastGameObject = levelScript;
  }

  public void LoadNextLevel() {
    currentLevel += 1;

    // Past the end of the list, the index jumps to a random value from 10 to 19, because the int
    // Range excludes its upper bound.
    if (currentLevel >= levels.Count) {
      currentLevel = Random.Range(10, 20);
    }

    trueLevelIndex = currentLevel;
    // The entry still wraps, so with 10 levels, 15 uses entry 5, while the key and trueLevelIndex
    // keep 15.
    var info = levels[currentLevel % levels.Count];
    var newObject = Instantiate(LevelReferences.Instance.singlePlatform, lastGameObject.nextLevelPos.position, lastGameObject.nextLevelPos.rotation);
    newObject.transform.SetParent(transform);
    newObject.transform.SetParent(null);
    var newLevelScript = newObject.gameObject.GetComponent<GameLevel>();
    newLevelScript.movablePlatform = info.platformJumps;

    if (info.platformJumpHeight > maxPlatformJumpHeight) {
      info.platformJumpHeight = maxPlatformJumpHeight;
    }

    newLevelScript.platformJumpHeight = info.platformJumpHeight;
    newLevelScript.platformJumpTime = info.platformJumpTime;
    newLevelScript.jumpEaseType = info.jumpMovementType;
    newLevelScript.levelIndex = currentLevel % levels.Count;

    for (var i = 0; i < 20; i++) {
      newLevelScript.parkingSpaces[i].SetActive(i < info.numberOfParkings);
    }

    switch (info.levelType) {
      case LevelType.Single:
        newLevelScript.singleTrack.gameObject.SetActive(true);
        newLevelScript.doubleTrack.gameObject.SetActive(false);
        newLevelScript.tripleTrack.gameObject.SetActive(false);
        break;

      case LevelType.Double:
        newLevelScript.singleTrack.gameObject.SetActive(false);
        newLevelScript.doubleTrack.gameObject.SetActive(true);
        newLevelScript.tripleTrack.gameObject.SetActive(false);
        break;

      case LevelType.Triple:
        newLevelScript.singleTrack.gameObject.SetActive(false);
        newLevelScript.doubleTrack.gameObject.SetActive(false);
        newLevelScript.tripleTrack.gameObject.SetActive(true);
        break;
    }

    lastGameObject = newLevelScript;

    // A level still stored under this index (from before the wrap) gives way to the new one.
    if (loadedLevels.ContainsKey(currentLevel)) {
      Destroy(loadedLevels[currentLevel]);
    }
    loadedLevels[currentLevel] = newObject;

    SummonTrainsForLevel(newLevelScript, info);

    for (var i = 0; i < currentLevel - 1; i++) {
      GameObject value = null;
      loadedLevels.TryGetValue(i, out value);
    }

    // While currentLevel is 0 or 1, no older level is removed.
    if (currentLevel <= 1) {
      return;
    }

    // Levels below currentLevel - 1 are destroyed, so with currentLevel 4, keys 0 to 2 go and 3
    // and 4 stay.
    for (var i = 0; i < currentLevel - 1; i++) {
      GameObject value = null;
      loadedLevels.TryGetValue(i, out value);

      if (value != null) {
        loadedLevels.Remove(i);
        Destroy(value);
      }
    }
  }

  void Awake() {
    // Gives one unvisited flag for each level entry.
    levelsVisited.Clear();
    levelsVisited = new List<bool>();

    for (var i = 0; i < levels.Count; i++) {
      levelsVisited.Add(false);
    }
  }

  void Start() {
    // Start takes its starting level from GameManager and renumbers each entry's numLevel to its
    // list position.
    currentLevel = GameManager.Instance.startLevel;

    for (var i = 0; i < levels.Count; i++) {
      levels[i].numLevel = i;
    }

    var asJson = JsonUtility.ToJson(this, true);
    LevelReferences.Instance.levelOutputString = string.Empty;
  }
}
