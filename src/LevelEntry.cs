/*
 * Serializable settings for one level: track layout, trains, how many parking spaces show, and
 * whether and how the platform jumps.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

[Serializable]
public class LevelEntry {
  public int numLevel;
  public LevelType levelType;
  [Space(10)]
  public bool platformJumps;
  [Space(10)]
  public int numberOfParkings = 10;
  [Space(10)]
  public List<TrainEntry> trains = new List<TrainEntry>();
  [Space(10)]
  public float platformJumpHeight = 1f;
  [Space(10)]
  public float platformJumpTime = 2f;
  [Space(10)]
  public Ease jumpMovementType = Ease.InBounce;
}
