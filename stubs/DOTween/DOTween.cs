// Stands in for the DOTween tweening plug-in (DG.Tweening): the tweens, eases, loops and shortcuts the game calls.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	// Numbered as DOTween numbers them, so eases saved as numbers (JsonUtility, the level lists) read back the same.
	public enum Ease { Linear = 1, InSine = 2, InOutSine = 4, OutQuad = 6, InOutQuad = 7, InCubic = 8, InOutCubic = 10, OutQuart = 12, OutBack = 27, InBounce = 29, OutBounce = 30 }

	public enum LoopType { Restart, Yoyo }

	public class Tween
	{
		public TweenCallback onComplete;
		public TweenCallback onStepComplete;
		internal UnityEngine.Object target;
		internal float duration, elapsed;
		internal int loops = 1, completedLoops;
		internal LoopType loopType;
		internal Ease ease = Ease.OutQuad;
		internal Func<Action<float>> startup;
		internal bool killed;
		Action<float> apply;

		public void Kill()
		{
			killed = true;
			TweenRunner.tweens.Remove(this);
		}

		// Advances by dt: each finished loop sets its end value and raises onStepComplete; the last one also onComplete.
		internal void Update(float dt)
		{
			if (apply == null) apply = startup();
			elapsed += dt;
			while (!killed)
			{
				if (elapsed < duration) { Set(elapsed / duration); return; }
				elapsed = duration > 0 ? elapsed - duration : 0;
				Set(1);
				completedLoops++;
				bool last = loops >= 0 && completedLoops >= loops;
				if (last) Kill();
				onStepComplete?.Invoke();
				if (last) onComplete?.Invoke();
				if (duration <= 0) return;
			}
		}

		void Set(float t)
		{
			if (loopType == LoopType.Yoyo && completedLoops % 2 == 1) t = 1 - t;
			apply(Evaluate(ease, t));
		}

		internal static float Evaluate(Ease ease, float t)
		{
			if (t <= 0) return 0;
			if (t >= 1) return 1;
			switch (ease)
			{
				case Ease.InSine: return 1 - Mathf.Cos(t * Mathf.PI / 2);
				case Ease.InOutSine: return (1 - Mathf.Cos(t * Mathf.PI)) / 2;
				case Ease.OutQuad: return t * (2 - t);
				case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
				case Ease.InCubic: return t * t * t;
				case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - 4 * (1 - t) * (1 - t) * (1 - t);
				case Ease.OutQuart: return 1 - Mathf.Pow(1 - t, 4);
				case Ease.OutBack: { const float s = 1.70158f; float u = t - 1; return 1 + (s + 1) * u * u * u + s * u * u; }
				case Ease.InBounce: return 1 - Bounce(1 - t);
				case Ease.OutBounce: return Bounce(t);
				default: return t;
			}
		}

		static float Bounce(float t)
		{
			const float n = 7.5625f, d = 2.75f;
			if (t < 1 / d) return n * t * t;
			if (t < 2 / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
			if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
			t -= 2.625f / d;
			return n * t * t + 0.984375f;
		}
	}

	public class Tweener : Tween { }

	/// <summary>
	/// Sequence has none of DOTween's members for building a sequence here, such as Append or Join.
	/// </summary>
	public class Sequence : Tween { }

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			t.loops = loops;
			t.loopType = loopType;
			return t;
		}
	}

	// The hidden object whose Update advances every live tween in scaled time; a tween whose target is destroyed dies.
	sealed class TweenRunner : MonoBehaviour
	{
		internal static readonly List<Tween> tweens = new List<Tween>();
		static TweenRunner instance;

		internal static Tweener Add(UnityEngine.Object target, float duration, Func<Action<float>> startup)
		{
			if (instance == null)
			{
				tweens.Clear();
				var go = new GameObject("[DOTween]");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<TweenRunner>();
			}
			var tween = new Tweener { target = target, duration = duration, startup = startup };
			tweens.Add(tween);
			return tween;
		}

		internal static int Kill(UnityEngine.Object target)
		{
			var found = tweens.FindAll(t => ReferenceEquals(t.target, target));
			foreach (var t in found) t.Kill();
			return found.Count;
		}

		void Update()
		{
			ExceptionDispatchInfo error = null;
			foreach (var t in tweens.ToArray())
			{
				if (t.killed) continue;
				if (t.target == null) { t.Kill(); continue; }
				try { t.Update(Time.deltaTime); }
				catch (Exception e) { error = error ?? ExceptionDispatchInfo.Capture(e); }
			}
			error?.Throw();
		}
	}

	public static class ShortcutExtensions
	{
		static Tweener To<T>(UnityEngine.Object target, float duration, Func<T> get, Action<T> set, T end, Func<T, T, float, T> lerp)
		{
			return TweenRunner.Add(target, duration, () =>
			{
				var start = get();
				return p => set(p == 1 ? end : lerp(start, end, p));
			});
		}

		public static int DOKill(this UnityEngine.Object target) => TweenRunner.Kill(target);

		public static Tweener DOMove(this Transform t, Vector3 endValue, float duration) =>
			To(t, duration, () => t.position, v => t.position = v, endValue, Vector3.LerpUnclamped);

		public static Tweener DOMoveY(this Transform t, float endValue, float duration) =>
			To(t, duration, () => t.position.y, y => { var v = t.position; v.y = y; t.position = v; }, endValue, Mathf.LerpUnclamped);

		public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration) =>
			To(t, duration, () => t.localPosition.y, y => { var v = t.localPosition; v.y = y; t.localPosition = v; }, endValue, Mathf.LerpUnclamped);

		public static Tweener DORotateQuaternion(this Transform t, Quaternion endValue, float duration) =>
			To(t, duration, () => t.rotation, q => t.rotation = q, endValue, Quaternion.SlerpUnclamped);

		public static Tweener DOFade(this CanvasGroup g, float endValue, float duration) =>
			To(g, duration, () => g.alpha, a => g.alpha = a, endValue, Mathf.LerpUnclamped);

		public static Tweener DOFade(this Image image, float endValue, float duration) =>
			To(image, duration, () => image.color.a, a => { var c = image.color; c.a = a; image.color = c; }, endValue, Mathf.LerpUnclamped);

		public static Tweener DOFillAmount(this Image image, float endValue, float duration) =>
			To(image, duration, () => image.fillAmount, f => image.fillAmount = f, endValue, Mathf.LerpUnclamped);

		public static Tweener DOColor(this Material material, Color endValue, float duration) =>
			To(material, duration, () => material.color, c => material.color = c, endValue, Color.LerpUnclamped);

		// Swings by punch and back, vibrato half-swings a second shrinking to nothing; elasticity scales the swings past the start.
		public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
		{
			return TweenRunner.Add(t, duration, () =>
			{
				var start = t.localScale;
				float swings = Mathf.Max(1, vibrato * duration);
				return p =>
				{
					float w = Mathf.Sin(p * swings * Mathf.PI) * (1 - p);
					t.localScale = p >= 1 ? start : start + punch * (w < 0 ? w * elasticity : w);
				};
			}).SetEase(Ease.Linear);
		}

		/// <summary>
		/// snapping is ignored in this stub, while DOTween rounds the shaken values to whole
		/// numbers when it is set.
		/// </summary>
		public static Tweener DOShakePosition(this Transform t, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true) =>
			Shake(t, duration, strength, vibrato, randomness, fadeOut, () => t.localPosition, v => t.localPosition = v);

		public static Tweener DOShakeScale(this Transform t, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool fadeOut = true) =>
			Shake(t, duration, strength, vibrato, randomness, fadeOut, () => t.localScale, v => t.localScale = v);

		// Jumps vibrato times a second to an offset of the strength, each turned up to randomness degrees from
		// the reverse of the last; fadeOut shrinks the offsets to nothing.
		static Tweener Shake(Transform t, float duration, float strength, int vibrato, float randomness, bool fadeOut, Func<Vector3> get, Action<Vector3> set)
		{
			return TweenRunner.Add(t, duration, () =>
			{
				var start = get();
				var dir = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)).normalized;
				int shake = 0;
				return p =>
				{
					if (p >= 1) { set(start); return; }
					int n = (int)(p * duration * vibrato);
					for (; shake < n; shake++)
					{
						var axis = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
						dir = Quaternion.AngleAxis(UnityEngine.Random.Range(-randomness, randomness), axis) * -dir;
					}
					set(start + dir * strength * (fadeOut ? 1 - p : 1));
				};
			}).SetEase(Ease.Linear);
		}
	}
}
