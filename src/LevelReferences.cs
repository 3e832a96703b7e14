/*
 * A scene singleton holding the prefabs that level building draws on: the platform, normal and
 * hard train and cart prefabs, and pickup prefabs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelReferences : MonoBehaviour {
  static LevelReferences instance;

  bool destroyed;

  /// <summary>
  /// The first access finds the scene object and caches it unless it is flagged destroyed.
  /// </summary>
  public static LevelReferences Instance {
    get {
      if (instance == null) {
        var sceneInstance = FindObjectOfType<LevelReferences>();
        if (sceneInstance != null && !sceneInstance.destroyed)
          instance = sceneInstance;
      }

      return instance;
    }
    private set => instance = value;
  }

  [Header("References")]
  [Space(10)]
  public GameObject singlePlatform;
  [Space(10)]
  public GameObject trainPrefab;
  public GameObject hardTrainPrefab;
  public GameObject trainCartPrefab;
  public GameObject hardTrainCartPrefab;
  [Space(10)]
  public List<GameObject> pickups = new List<GameObject>();
  [TextArea]
  public string levelOutputString = string.Empty;

  void Start() {
  }

  // Update is called once per frame
  void Update() {
  }
}
