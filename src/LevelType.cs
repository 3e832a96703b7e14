/*
 * How many track rings a level or a train uses: one, two or three.
 */
public enum LevelType {
  Single,
  Double,
  Triple
}
