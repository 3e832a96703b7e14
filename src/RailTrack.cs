/*
 * A track path made of node transforms, queried by segment index and a ratio inside that segment.
 * Positions come either from a straight lerp or from a Catmull-Rom spline over four neighbouring
 * nodes. Rotations lerp between the segment's two nodes, and the segment after the last node wraps
 * back to node 0. ExecuteInEditMode makes the component run in the editor too. The isTaken and
 * isHeadedTo flags are stored here for other code to set.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RailTrack : MonoBehaviour {
  [Header("References")]
  [Space(10)]
  public Transform[] nodes;

  [HideInInspector]
  public bool isTaken;

  [HideInInspector]
  public bool isHeadedTo;

  public Quaternion OrientationInterpolation(int segmentIndex, float ratio, bool isCar) {
    var firstRot = nodes[segmentIndex].rotation;
    // On the last node, the next rotation wraps to node 0.
    var secondRot = nodes[0].rotation;

    if (segmentIndex < nodes.Length - 1) {
      secondRot = nodes[segmentIndex + 1].rotation;
    }

    // For non-cars a ratio of 0.75 or less gives newRatio 0, so the rotation holds the first
    // node's rotation over most of the segment and turns over the last quarter.
    if (!isCar) {
      float newRatio = 0;

      if (ratio > 0.75f) {
        // Worked example: ratio 0.9 gives 1 - 0.1 * 4 = 0.6, and ratio 1 gives 1.
        newRatio = 1 - (1 - ratio) * 4;
      }

      return Quaternion.Lerp(firstRot, secondRot, newRatio);
    }

    return Quaternion.Lerp(firstRot, secondRot, ratio);
  }

  public Vector3 LinearAveragedPosition(int segmentIndex, float ratio) {
    Vector3 p0;
    Vector3 p1;
    Vector3 p2;
    Vector3 p3;

    // The first segment repeats its start node as p0, so the spline needs at least three nodes.
    if (segmentIndex == 0) {
      p0 = nodes[segmentIndex].position;
      p1 = p0;
      p2 = nodes[segmentIndex + 1].position;
      p3 = nodes[segmentIndex + 2].position;
    } else if (segmentIndex == nodes.Length - 2) {
      p0 = nodes[segmentIndex - 1].position;
      p1 = nodes[segmentIndex].position;
      p2 = nodes[segmentIndex + 1].position;
      p3 = p2;
    } else {
      p0 = nodes[segmentIndex - 1].position;
      p1 = nodes[segmentIndex].position;

      if (segmentIndex < nodes.Length - 2) {
        p2 = nodes[segmentIndex + 1].position;
        p3 = nodes[segmentIndex + 2].position;
      } else {
        // A segment on the last node wraps to nodes 0 and 1.
        p2 = nodes[0].position;
        p3 = nodes[1].position;
      }
    }

    var tt = ratio * ratio;
    var ttt = tt * ratio;
    // The standard Catmull-Rom form gives p1 at ratio 0 and p2 at ratio 1.
    var tx = 0.5f * (2f * p1.x + (-p0.x + p2.x) * ratio + (2f * p0.x - 5f * p1.x + 4f * p2.x - p3.x) * tt + (-p0.x + 3f * p1.x - 3f * p2.x + p3.x) * ttt);
    var ty = 0.5f * (2f * p1.y + (-p0.y + p2.y) * ratio + (2f * p0.y - 5f * p1.y + 4f * p2.y - p3.y) * tt + (-p0.y + 3f * p1.y - 3f * p2.y + p3.y) * ttt);
    var tz = 0.5f * (2f * p1.z + (-p0.z + p2.z) * ratio + (2f * p0.z - 5f * p1.z + 4f * p2.z - p3.z) * tt + (-p0.z + 3f * p1.z - 3f * p2.z + p3.z) * ttt);
    return new Vector3(tx, ty, tz);
  }

  public Vector3 LinearInterpolation(int segmentIndex, float ratio) {
    var firstPos = nodes[segmentIndex].position;
    // Past the last node, the target position wraps to node 0.
    var secondPos = nodes[0].position;

    if (segmentIndex < nodes.Length - 1) {
      secondPos = nodes[segmentIndex + 1].position;
    }

    return Vector3.Lerp(firstPos, secondPos, ratio);
  }
}
