/*
 * Drives a train around a ring centred on a platform point, with this GameObject as the
 * locomotive. InitializeTrain spawns the carts and an optional pickup, and each FixedUpdate
 * advances movementTime. UpdateMovement turns that time into an angle and places the locomotive,
 * then each cart a fixed angle behind it, then the pickup. DestroyCart is reached from a car's
 * collision through TrainCart.parentTrain. It smashes carts into ragdolls and explosions and
 * removes them from trainCarts, so UpdateMovement stops placing them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Train : MonoBehaviour
{
    /// <summary>
    /// Lifts every placed object 1.01 units above the platform centre.
    /// </summary>
    public static readonly Vector3 movementOffset = new Vector3(0, 1.01f, 0);
    public static readonly float legacySpeedAdjustment = 50f;
    /// <summary>
    /// Angular spacing in degrees: cart i trails the locomotive by (i + 1) × 12 degrees.
    /// </summary>
    public static readonly float trainCartAngleOffset = 12f;

    [Header("Settings")]
    [Space(10)]
    public float initialCircleProgress;

    private Transform platformCentrePoint;
    private float startTime;
    private float initialDelay;
    private float movementTime;
    private float movementRingRadius;
    private float trainMovementSpeed;
    private bool reversedDirection;

    private List<GameObject> trainCarts = new List<GameObject>();

    [HideInInspector]
    public List<GameObject> pickups = new List<GameObject>();

    void SmashCart(GameObject cart, bool isHardTrain)
    {
        // Removing the cart here stops UpdateMovement from positioning it while it is waiting to
        // be destroyed.
        if (trainCarts.Contains(cart))
            trainCarts.Remove(cart);

        GameObject ragDoll = Instantiate(isHardTrain ? BoltManager.Instance.hardTrainCartRagdoll : BoltManager.Instance.trainCartRagdoll, cart.transform.position, cart.transform.rotation);
        GameObject boomGo = Instantiate(GameManager.Instance.explosionPrefab, cart.transform.position, cart.transform.rotation);

        ragDoll.transform.SetParent(transform);
        ragDoll.transform.SetParent(null);

        boomGo.transform.SetParent(transform);
        boomGo.transform.SetParent(null);

        Destroy(boomGo, 3f);

        // Only the locomotive itself is removed from the level's list of current trains.
        if (cart == gameObject)
        {
            if (LevelSettings.Instance.currentTrains.Contains(cart))
                LevelSettings.Instance.currentTrains.Remove(cart);
        }

        Destroy(ragDoll, 4f);
        Destroy(cart, 0.01f);
    }

    public void DestroyCart(GameObject cartBeingHit, int cartIndex, bool mainLoco, bool isHardTrain)
    {
        GameManager.Instance.FlashFadeIn(Color.yellow, 2f, 1f);
        GameManager.Instance.sfxSource.PlayOneShot(GameManager.Instance.boom);

        // SmashCart removes items from trainCarts, so the loops below iterate over this copy.
        // Changing a List during foreach would throw.
        List<GameObject> allCarts = new List<GameObject>();

        foreach (GameObject cart in trainCarts)
        {
            allCarts.Add(cart);
        }

        // Hitting the locomotive smashes every cart, then the hit object itself.
        if (mainLoco)
        {
            foreach (GameObject cart in allCarts)
            {
                SmashCart(cart, isHardTrain);
            }

            allCarts.Clear();
            SmashCart(cartBeingHit, isHardTrain);

            return;
        }

        // Smashes the hit cart and every cart after it. For example, with three carts, a hit on
        // index 1 smashes carts 1 and 2 and leaves cart 0.
        for (int i = cartIndex; i < allCarts.Count; i++)
        {
            SmashCart(allCarts[i], isHardTrain);
        }
    }

    public List<GameObject> InitializeTrain(int numberOfCarts, GameObject cartPrefab, Transform platformCentre, float ringRadius, bool trainReversedDirection, float movementSpeed, float initialDelayTime, Transform parentObject, GameObject pickupPrefab)
    {
        List<GameObject> newCarts = new List<GameObject>();

        platformCentrePoint = platformCentre;
        startTime = Time.time;
        initialDelay = initialDelayTime;
        movementRingRadius = ringRadius;

        // movementSpeed is later scaled by one plus this level ratio, so trains in later levels
        // move faster.
        float levelProgression = LevelSettings.Instance.trueLevelIndex / LevelSettings.Instance.levels.Count;
        levelProgression += 1f;
        trainMovementSpeed = movementSpeed * levelProgression;
        reversedDirection = trainReversedDirection;
        movementTime = 0f;

        // The returned list holds the locomotive first, then the carts, then the pickup if there
        // is one. trainCarts holds only the carts.
        newCarts.Add(gameObject);

        for (int i = 0; i < numberOfCarts; i++)
        {
            GameObject newCart = Instantiate(cartPrefab, Vector2.zero, Quaternion.identity, parentObject);
            trainCarts.Add(newCart);

            newCart.name = "Train";
            newCarts.Add(newCart);

            TrainCart cart = newCart.AddComponent<TrainCart>();
            cart.parentTrain = this;
            // The index matches the cart's position in trainCarts at creation, and DestroyCart
            // uses it to decide where smashing begins.
            cart.cartIndex = i;
            cart.isMainLocomotive = false;
        }

        // Clamps activeLevel to the last index of levelsVisited. An already visited level spawns
        // no pickup.
        if (LevelSettings.Instance.levelsVisited[GameManager.Instance.activeLevel >= LevelSettings.Instance.levelsVisited.Count ? LevelSettings.Instance.levelsVisited.Count - 1 : GameManager.Instance.activeLevel])
            pickupPrefab = null;

        if (pickupPrefab != null)
        {
            GameObject newPickup = Instantiate(pickupPrefab, Vector2.zero, Quaternion.identity, parentObject);
            newPickup.GetComponent<Pickup>().pickupType = pickupPrefab.GetComponent<Pickup>().pickupType;
            newPickup.GetComponent<Pickup>().parentTrain = this;
            pickups.Add(newPickup);

            newPickup.name = "Pickup";
            newCarts.Add(newPickup);
        }

        // Places everything at once, so the new objects do not stay at the origin until the first
        // FixedUpdate.
        UpdateMovement();

        return newCarts;
    }

    Vector3 GetPositionOnCirlce(float angle, float radius)
    {
        // Rotates the +Z offset around world Y. For example, an angle of 90 puts the point at +X,
        // radius units from the centre.
        return platformCentrePoint.position + movementOffset + (Quaternion.AngleAxis(angle, new Vector3(0, 1, 0)) * new Vector3(0, 0, radius));
    }

    void RotateTrainObjectTowardsCentre(GameObject trainObject)
    {
        float speed = 5f * Time.deltaTime;
        Vector3.RotateTowards(trainObject.transform.forward, platformCentrePoint.position, speed, 0f);

        // LookRotation faces away from the centre, and the ±90 yaw turns the object along the ring
        // for the current direction.
        float offset = !reversedDirection ? 90f : -90f;

        Quaternion newRotation = Quaternion.LookRotation(trainObject.transform.position - platformCentrePoint.position, trainObject.transform.up);
        newRotation.eulerAngles = new Vector3(0, newRotation.eulerAngles.y + offset, 0);
        trainObject.transform.rotation = newRotation;
    }

    void UpdateMovement()
    {
        // With speed 0.4 and a level factor of 1, this gives 0.4 × 1.5 × 50 = 30 degrees per
        // second. In reverse, movementTime decreases, so the angle goes negative.
        float trainPositionInDegrees = movementTime * (trainMovementSpeed * 1.5f) * legacySpeedAdjustment;

        if (trainPositionInDegrees > 360)
            trainPositionInDegrees = trainPositionInDegrees - 360f;

        if (trainPositionInDegrees < 0)
            trainPositionInDegrees = trainPositionInDegrees + 360f;

        transform.position = GetPositionOnCirlce(trainPositionInDegrees, movementRingRadius);
        RotateTrainObjectTowardsCentre(gameObject);

        int totalCartCount = 0;

        for (int i = 0; i < trainCarts.Count; i++)
        {
            // Forward carts sit at smaller angles than the locomotive, and reversed carts at
            // larger ones, so the carts always trail it.
            float angleOffset = !reversedDirection ? trainCartAngleOffset * (i + 1) : -trainCartAngleOffset * (i + 1);
            Vector3 position = GetPositionOnCirlce(trainPositionInDegrees - angleOffset, movementRingRadius);
            trainCarts[i].transform.position = position;
            RotateTrainObjectTowardsCentre(trainCarts[i]);

            totalCartCount = totalCartCount + 1;
        }

        if (pickups.Count > 0)
        {
            // The pickup trails half a slot further than a next cart would. With three carts it
            // sits 4.5 × 12 = 54 degrees behind the locomotive.
            float angleOffset = !reversedDirection ? trainCartAngleOffset * (totalCartCount + 1.5f) : -trainCartAngleOffset * (totalCartCount + 1.5f);
            Vector3 position = GetPositionOnCirlce(trainPositionInDegrees - angleOffset, movementRingRadius);
            pickups[0].transform.position = position;
            RotateTrainObjectTowardsCentre(pickups[0]);
        }
    }

    void FixedUpdate()
    {
        if (GameManager.Instance.gamePaused)
            return;

        // Motion starts only after the initial delay, counted from InitializeTrain.
        if (Time.time > startTime + initialDelay)
        {
            movementTime += !reversedDirection ? Time.deltaTime : -Time.deltaTime;
            UpdateMovement();
        }
    }
}
