using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpriteAnimationController : MonoBehaviour
{
	Image thisImage;
	
	public List<SpriteAnimation> Animations;

	AnimationState animationState;
	public bool PlayOnAwake;
	int nextIndex = 0;

	void Awake ()
	{
		thisImage = GetComponent<Image>();
		// Play runs before names are filled in, but the coroutine does not read Name. OnEnable plays
		// the first animation of an enabled component, so Awake plays it only for a disabled one.
		if (PlayOnAwake && !enabled) {Play();}

		for (int i = 0; i < Animations.Count; i++)
		{
			if (Animations[i].Name == null)
			{
				Animations[i].Name = i.ToString();
			}
		}
	}

	public void Play()
	{
		if (Animations == null) {return;}
		// An empty list throws here; only null is guarded.
		StartCoroutine(Animating(Animations[0]));
	}
	
	public void Play(SpriteAnimation spriteAnimation)
	{
		StartCoroutine(Animating(spriteAnimation));
	}

	IEnumerator WaitStopAnimating()
	{
		while(animationState == AnimationState.Stopping)
		{
			yield return null;
		}
	}

	public void StopAnimating()
	{
		// With nothing playing there is nothing to stop, and a later play must not wait for it.
		if (animationState != AnimationState.Wait)
			animationState = AnimationState.Stopping;
	}
		

	IEnumerator Animating(SpriteAnimation animation)
	{
		// A looping animation is asked to stop, and the new one waits until the loop notices it.
		if (animationState == AnimationState.InLoop)
		{
			animationState = AnimationState.Stopping;
		}
		yield return StartCoroutine(WaitStopAnimating());
		animationState = AnimationState.InProgress;

		yield return new WaitForSeconds(animation.Delay);

		if (animation.Loop)
			{
				animationState = AnimationState.InLoop;
			}

		do
		{
			foreach (Sprite frame in animation.Frames)
			{
				if (animationState == AnimationState.Stopping){break;}
				thisImage.sprite = frame;
				// Frame time is 1/FPS seconds, so FPS 30 shows each frame for about 0.033 s; an
				// FPS of zero gives an infinite wait.
				yield return new WaitForSeconds(1f / animation.FPS);
			} 
		}
		while (animationState == AnimationState.InLoop);

		var stopped = animationState == AnimationState.Stopping;
		animationState = AnimationState.Wait;
		
		// On completion the next animation in the list starts automatically, until the last one is
		// reached; an animation that was stopped starts none.
		if(!stopped && nextIndex+1 < Animations.Count){
			nextIndex++;
			Play(Animations[nextIndex]);
		}

	}
	void OnEnable(){
		// Each enable resumes from the current nextIndex, not from the first animation.
		Play(Animations[nextIndex]);
	}

	void OnDisable(){
		animationState = AnimationState.Wait;
	}
}

[System.Serializable]
public class SpriteAnimation
{
	public string Name = null;
	public List<Sprite> Frames;
	public float Delay = 0f;
	public int FPS = 30;
	public bool Loop = true;
}
