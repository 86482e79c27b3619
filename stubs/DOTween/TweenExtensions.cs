// Stand-in for DOTween's settings and control extension methods (DOTween is not available here): the
// setters return the tween for chaining and may be called with a null or killed tween (nothing happens);
// the sequence builders place tweens and callbacks on a Sequence's time line.
namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			if (t != null && !t.killed) t.ease = ease;
			return t;
		}

		/// <summary>Waits this long before starting (inside a sequence: from the tween's place).</summary>
		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			if (t != null && !t.killed && !t.started) t.delay = delay > 0f ? delay : 0f;
			return t;
		}

		/// <summary>Plays this many times, restarting each time; -1 loops forever.</summary>
		public static T SetLoops<T>(this T t, int loops) where T : Tween
		{
			if (t != null && !t.killed && !t.started) t.loops = loops < 0 ? -1 : loops;
			return t;
		}

		/// <summary>true: updated with unscaled time (ignores Time.timeScale).</summary>
		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
		{
			if (t != null && !t.killed) t.independentUpdate = isIndependentUpdate;
			return t;
		}

		/// <summary>Sent once, when the tween starts after its delay; null clears it.</summary>
		public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && !t.killed) t.onStart = action;
			return t;
		}

		/// <summary>Sent when the tween reaches its end (not when it is killed); null clears it.</summary>
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && !t.killed) t.onComplete = action;
			return t;
		}

		/// <summary>Adds the tween at the end of the sequence.</summary>
		public static Sequence Append(this Sequence s, Tween t)
		{
			if (s != null) s.Append(t);
			return s;
		}

		/// <summary>Adds the tween at the time of the last tween or callback added.</summary>
		public static Sequence Join(this Sequence s, Tween t)
		{
			if (s != null) s.Join(t);
			return s;
		}

		/// <summary>Adds the tween at the given time of the sequence.</summary>
		public static Sequence Insert(this Sequence s, float atPosition, Tween t)
		{
			if (s != null) s.Insert(atPosition, t);
			return s;
		}

		/// <summary>Adds a callback at the end of the sequence.</summary>
		public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
		{
			if (s != null) s.AppendCallback(callback);
			return s;
		}
	}

	public static class TweenExtensions
	{
		/// <summary>Stops the tween for good; with complete = true it first jumps to the end (OnComplete).</summary>
		public static void Kill(this Tween t, bool complete = false)
		{
			if (t == null || t.killed || t.parent != null) return; // a sequence controls its children
			if (complete) t.ForceComplete();
			t.killed = true;
			t.playing = false;
		}

		/// <summary>Jumps to the end and sends OnComplete (an endless tween ends its current loop).</summary>
		public static void Complete(this Tween t)
		{
			if (t == null) return;
			t.ForceComplete();
		}

		public static T Play<T>(this T t) where T : Tween
		{
			if (t != null && !t.killed && !t.complete && t.parent == null) t.playing = true;
			return t;
		}

		public static void PlayForward(this Tween t)
		{
			if (t != null && !t.killed && !t.complete && t.parent == null) t.playing = true;
		}

		public static bool IsPlaying(this Tween t)
		{
			return t != null && !t.killed && t.playing && !t.complete;
		}

		public static bool IsComplete(this Tween t)
		{
			return t != null && t.complete;
		}

		/// <summary>Length without the delay; with loops (endless: infinity) unless includeLoops is false.</summary>
		public static float Duration(this Tween t, bool includeLoops = true)
		{
			if (t == null) return 0f;
			float d = t.LoopDuration;
			if (!includeLoops) return d;
			if (t.loops < 0) return float.PositiveInfinity;
			return d * (t.loops == 0 ? 1 : t.loops);
		}
	}
}
