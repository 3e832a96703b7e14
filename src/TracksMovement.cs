/*
 * Moves an object along a RailTrack's node segments. The position is a segment index plus a 0–1
 * ratio, and FixedUpdate advances the ratio by time, speed and direction. Without looping, the
 * movement ends after the last segment and raises finishedMovement. With looping, the index wraps
 * around. Objects flagged isCar use a constant speed curve and track orientation, and on collision
 * they crash or destroy Train carts and collect pickups.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TracksMovement : MonoBehaviour
{
    [Header("References")]
    [Space(10)]
    public RailTrack track;
    public Transform gameCentre;

    [Header("Settings")]
    [Space(10)]
    public bool interpolateRotation;
    public bool loopAnimation;
    public float initialDelay;
    public bool isCar;
    /// <summary>
    /// Evaluated over a repeating cycle of speedCurveAppliedOverTime seconds. The result multiplies
    /// the speed of non-car objects only.
    /// </summary>
    public AnimationCurve speedCurveOverTime;
    public bool isLoco;
    public bool reverse;

    [HideInInspector]
    public bool isResetCar;
    public Action<TracksMovement> finishedMovement;
    /// <summary>
    /// The number of seconds to cross one segment, because the ratio grows by 1/movementSpeed per
    /// second. The default 2.5 adds 0.4 per second.
    /// </summary>
    public float movementSpeed = 2.5f;
    public float angleAdjustement = -90f;
    public float speedCurveAppliedOverTime = 4f;

    public System.Action<TracksMovement> onCrash;

    /// <summary>
    /// Together with currentRailSegmentRatio, this marks the position: the index of the segment's
    /// start node, and the fraction (0 to 1) of the way toward the next node.
    /// </summary>
    [HideInInspector]
    public int currentRailSegmentIndex;

    [HideInInspector]
    public float currentRailSegmentRatio;

    [HideInInspector]
    public bool isCompleted;

    [HideInInspector]
    public int parkingSpaceIndex;

    [HideInInspector]
    public float speedCurveTime;

    [HideInInspector]
    public bool crashed;

    float startTime;
    float startY;

    private void FixedUpdate()
    {
        // A paused game freezes movement, except for a car that is replaying after
        // RestartCarMovement.
        if (GameManager.Instance.gamePaused && !isResetCar)
            return;

        if (!track || crashed)
            return;

        if (!isCompleted) Play();
    }

    /// <summary>
    /// Replays a car from the first node at 0.4 s per segment. isResetCar makes train hits destroy
    /// carts instead of crashing the car, and suppresses finishedMovement at the end.
    /// </summary>
    public void RestartCarMovement()
    {
        isCompleted = false;
        isResetCar = true;
        movementSpeed = 0.4f;
        currentRailSegmentRatio = 0;
        currentRailSegmentIndex = 0;
        startTime = Time.time;
        crashed = false;
        Play();
        return;
    }

    public void RestartMovement()
    {
        // Cars are skipped here. They restart through RestartCarMovement.
        if (isCar)
            return;

        currentRailSegmentRatio = 0;
        currentRailSegmentIndex = 0;
        startTime = Time.time;
        startY = transform.position.y;
        crashed = false;
        Play();
    }

    void OnEnable()
    {
        // Re-enabling the object restarts the initialDelay countdown.
        startTime = Time.time;
    }

    void Start()
    {
        currentRailSegmentRatio = 0;
        currentRailSegmentIndex = 0;
        startTime = Time.time;
        startY = transform.position.y;
        isResetCar = false;
        crashed = false;
    }

    public void ForceCrash() {
        crashed = true;
        if (onCrash != null)
            onCrash(this);
    }

    void DestroyTrain(GameObject colliderBeingHit)
    {
        TrainCart cart = colliderBeingHit.GetComponent<TrainCart>();
        if (cart == null)
            return;

        // The HardTrain tag is passed on, so Train spawns the matching ragdoll.
        cart.parentTrain.DestroyCart(colliderBeingHit, cart.cartIndex, cart.isMainLocomotive, colliderBeingHit.CompareTag("HardTrain"));
    }

    void OnCollisionEnter(Collision collision)
    {
        if (!isCar)
            return;

        if (isCompleted)
            return;

        // Matches by name: Train.InitializeTrain names every spawned cart "Train".
        if (collision.collider.name == "Train")
        {
            if (isResetCar)
                DestroyTrain(collision.collider.gameObject);
            else
            {
                // A normal car crashes into a HardTrain cart, and into other carts unless the
                // current car definition allows it to destroy trains.
                if (collision.collider.CompareTag("HardTrain"))
                    ForceCrash();
                else {
                    if (CurrentCarManager.Instance.GetCurrentCarDefinition().canDestroyTrains)
                        DestroyTrain(collision.collider.gameObject);
                    else
                        ForceCrash();
                }
            }
        }
            
        // Pickups are collected on any collision that gets past the guards above, whether or not a
        // train was hit.
        if (collision.collider.GetComponent<Pickup>() != null)
            collision.collider.GetComponent<Pickup>().Collect();
    }

    void Play()
    {
        if (Time.time > startTime + initialDelay)
        {
            speedCurveTime = speedCurveTime + Time.deltaTime;

            // Wraps the curve time, so the speed pattern repeats. With the default 4, the cycle
            // restarts after 4 s.
            if (speedCurveTime > speedCurveAppliedOverTime)
                speedCurveTime = 0f;

            float curveVal = speedCurveOverTime.Evaluate(speedCurveTime / speedCurveAppliedOverTime);

            if (isCar)
                curveVal = 1;

            // Example: movementSpeed 2.5, deltaTime 0.02 and curve value 1 give a change of 0.008
            // per step, subtracted in reverse.
            currentRailSegmentRatio += !reverse ? Time.deltaTime * (1f / movementSpeed) * curveVal : -(Time.deltaTime * (1f / movementSpeed)) * curveVal;
        }

        if (currentRailSegmentRatio > 1)
        {
            // Any overshoot past 1 is dropped, and the next segment starts at ratio 0.
            currentRailSegmentRatio = 0;
            currentRailSegmentIndex++;
        }
        else if (currentRailSegmentRatio < 0)
        {
            // Going forward, a negative curve value can push the ratio below 0. That steps back
            // one segment to ratio 0, while reverse movement enters the previous segment at ratio
            // 1.
            if (!reverse)
            {
                currentRailSegmentRatio = 0;
                currentRailSegmentIndex--;
            }
            else
            {
                currentRailSegmentRatio = 1;
                currentRailSegmentIndex--;
            }
        }

        if (loopAnimation == false)
        {
            // Without looping, the last node is never used as a segment start, so reaching index
            // Length-1 ends the movement, and so does a reverse movement passing node 0.
            if (currentRailSegmentIndex >= track.nodes.Length - 1 || currentRailSegmentIndex < 0)
            {
                isCompleted = true;
                if (finishedMovement != null && !isResetCar)
                    finishedMovement(this);
                return;
            }
        }
        else
        {
            if (!reverse)
            {
                // When looping forward, the last node still serves as a segment start, and the
                // index wraps only once it reaches Length.
                if (currentRailSegmentIndex >= track.nodes.Length)
                {
                    currentRailSegmentIndex = 0;
                    currentRailSegmentRatio = 0;
                }
            }
            else
            {
                if (currentRailSegmentIndex < 0)
                {
                    currentRailSegmentIndex = track.nodes.Length - 1;
                    currentRailSegmentRatio = 1;
                }
            }
        }

        if (isCar)
            transform.position = track.LinearInterpolation(currentRailSegmentIndex, currentRailSegmentRatio);
        else
            transform.position = track.LinearInterpolation(currentRailSegmentIndex, currentRailSegmentRatio);

        if (interpolateRotation)
        {
            if (!isCar)
            {
                float speed = 5f * Time.deltaTime;
                Vector3.RotateTowards(transform.forward, gameCentre.position, speed, 0f);

                // Turns only around Y: it faces away from gameCentre on the horizontal plane, and
                // angleAdjustement is added (−90 by default).
                Quaternion newRotation = Quaternion.LookRotation(transform.position - gameCentre.position, transform.up);
                newRotation.eulerAngles = new Vector3(0, newRotation.eulerAngles.y + angleAdjustement, 0);
                transform.rotation = newRotation;
            }
            else
            {
                // Cars take their rotation from the track at the current index and ratio.
                transform.rotation = track.OrientationInterpolation(currentRailSegmentIndex, currentRailSegmentRatio, isCar);
            }
        }
        else
        {
            // Without interpolation, the rotation snaps to the rotation of the current segment's
            // start node.
            transform.rotation = track.nodes[currentRailSegmentIndex].rotation;
        }
    }
}
