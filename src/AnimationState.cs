/*
 * States of SpriteAnimationController's frame loop. Kept in the global namespace so that it is found
 * before any engine type of the same name.
 */
public enum AnimationState {
  Wait,
  InProgress,
  InLoop,
  Stopping
}
