/*
 * TrainCart links a spawned cart to its Train for collisions, and TrainEntry holds one train's
 * settings.
 */
using UnityEngine;

public class TrainCart : MonoBehaviour
{
    [HideInInspector]
    public Train parentTrain;

    [HideInInspector]
    public int cartIndex;

    [HideInInspector]
    public bool isMainLocomotive;
}

[System.Serializable]
public class TrainEntry{
    public bool normalDirection;
    public LevelType trackType;
    public float initialDelay;
    public int numberOfCarts = 3;
    public float trainSpeed = 0.4f;
    /// <summary>
    /// Defaults to −1 unless set per entry.
    /// </summary>
    public int pickupType = -1;
}
