// Stand-in for DOTween's Tween, Tweener and Sequence (DOTween is not available here): a tween keeps its
// settings (ease, delay, loops, update mode, target, callbacks) and its play state, and moves forward on
// a time line: delay, then each loop from 0 to its duration (loops restart from the start values), then
// completion (OnComplete, and kill when autoKill). A Sequence places child tweens and callbacks on its own
// time line and drives them; a child is no longer updated by itself. The DOTween class updates the
// top-level tweens every frame.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
	/// <summary>Base of every tween and sequence; settings and controls are extension methods.</summary>
	public abstract class Tween
	{
		// ---- settings ----
		internal object target;
		internal Ease ease = Ease.Unset;
		internal float delay;
		internal int loops = 1;                 // -1 = forever
		internal bool independentUpdate;        // SetUpdate(true): unscaled time
		internal bool autoKill = true;
		internal TweenCallback onStart;
		internal TweenCallback onComplete;

		// ---- state ----
		internal Sequence parent;               // set when nested in a sequence
		internal bool killed;
		internal bool playing = true;           // autoPlay: plays from the next update
		internal bool started;                  // start values have been read
		internal bool startFired;               // OnStart has been sent
		internal bool complete;
		internal float elapsed;                 // time on this tween's line, delay included
		internal int loopIndex;                 // loops already finished

		internal Tween() { }

		/// <summary>Length of one loop, delay excluded.</summary>
		internal abstract float LoopDuration { get; }

		/// <summary>Reads the start values (once, when the tween first starts).</summary>
		internal abstract void Startup();

		/// <summary>Shows the tween at a position inside the current loop (moving forward).</summary>
		internal abstract void Render(float position);

		/// <summary>Puts back the start values, without any callback.</summary>
		internal abstract void RenderStart();

		internal int LoopCount
		{
			get
			{
				if (loops < 0) return parent == null ? -1 : 1; // a nested endless tween plays once
				return loops == 0 ? 1 : loops;
			}
		}

		/// <summary>Space taken on a parent's time line: delay plus all loops.</summary>
		internal float NestedDuration
		{
			get
			{
				float d = LoopDuration;
				if (d < 0f) d = 0f;
				int count = loops < 0 ? 1 : (loops == 0 ? 1 : loops);
				return delay + d * count;
			}
		}

		/// <summary>Moves forward to time t on this tween's line (delay included).</summary>
		internal void GotoElapsed(float t)
		{
			if (complete || killed) return;
			if (t < elapsed) t = elapsed;
			elapsed = t;
			if (t < delay) return;
			float pos = t - delay;

			if (!started) { started = true; Startup(); }
			if (!startFired)
			{
				startFired = true;
				if (onStart != null) onStart();
				if (killed || complete) return;
			}

			float d = LoopDuration;
			int count = LoopCount;
			if (d <= 0f)
			{
				Render(0f);
				if (killed) return;
				Finish();
				return;
			}

			int targetLoop;
			float inLoop;
			bool finished = false;
			if (count > 0 && pos >= d * count)
			{
				targetLoop = count - 1;
				inLoop = d;
				finished = true;
			}
			else
			{
				targetLoop = (int)Math.Floor(pos / d);
				inLoop = pos - targetLoop * d;
				if (inLoop > d) inLoop = d;
			}

			// A very long frame over a short endless loop: skip whole loops instead of playing them out.
			if (targetLoop - loopIndex > 1000) loopIndex = targetLoop - 1;
			while (loopIndex < targetLoop)
			{
				Render(d);                // end of the running loop
				if (killed || complete) return;
				RenderStart();            // Restart loop: back to the start values
				loopIndex++;
			}
			Render(inLoop);
			if (killed || complete) return;
			if (finished) Finish();
		}

		void Finish()
		{
			complete = true;
			if (parent == null) playing = false;
			if (onComplete != null) onComplete();
			if (parent == null && autoKill && complete && !killed) killed = true;
		}

		/// <summary>Back to before the start (start values shown again, no callback); OnStart is not sent again.</summary>
		internal void Rewind()
		{
			if (started) RenderStart();
			elapsed = 0f;
			loopIndex = 0;
			complete = false;
		}

		/// <summary>Jumps to the end and sends OnComplete (an endless tween ends its current loop).</summary>
		internal void ForceComplete()
		{
			if (killed || complete || parent != null) return;
			if (LoopCount > 0)
			{
				GotoElapsed(delay + Math.Max(0f, LoopDuration) * LoopCount);
				return;
			}
			if (!started) { started = true; Startup(); }
			if (!startFired)
			{
				startFired = true;
				if (onStart != null) onStart();
				if (killed || complete) return;
			}
			Render(Math.Max(0f, LoopDuration));
			if (!killed && !complete) Finish();
		}

		internal void Restart(bool includeDelay)
		{
			if (killed || parent != null) return;
			Rewind();
			if (!includeDelay) elapsed = delay;
			playing = true;
		}

		/// <summary>True when the target is a Unity object that has been destroyed.</summary>
		internal bool TargetDestroyed
		{
			get
			{
				UnityEngine.Object o = target as UnityEngine.Object;
				return (object)o != null && o == null;
			}
		}
	}

	/// <summary>A tween of one value from its start to its end over a duration.</summary>
	public class Tweener : Tween
	{
		readonly float _duration;
		readonly Action _startup;
		readonly Action<float> _apply;

		/// <param name="startup">reads the start value (may be null)</param>
		/// <param name="apply">sets the value for an eased factor (0 = start, 1 = end)</param>
		internal Tweener(float duration, Action startup, Action<float> apply)
		{
			_duration = duration > 0f ? duration : 0f;
			_startup = startup;
			_apply = apply;
		}

		internal override float LoopDuration { get { return _duration; } }

		internal override void Startup()
		{
			if (_startup != null) _startup();
		}

		internal override void Render(float position)
		{
			float progress = _duration > 0f ? position / _duration : 1f;
			try { _apply(Eases.Evaluate(ease, progress)); }
			catch (Exception e)   // safe mode: what it sets is gone (destroyed with its scene), so the tween is killed
			{
				UnityEngine.Debug.LogWarning("DOTween: target or field is missing/null, the tween was killed: " + e.Message);
				killed = true;
			}
		}

		internal override void RenderStart()
		{
			_apply(0f);
		}
	}

	/// <summary>A time line of child tweens and callbacks, played as one tween.</summary>
	public sealed class Sequence : Tween
	{
		sealed class Slot
		{
			public float start;
			public Tween tween;
		}

		/// <summary>A callback placed on a sequence: a zero-length tween whose OnComplete is the callback.</summary>
		sealed class CallbackPoint : Tween
		{
			internal override float LoopDuration { get { return 0f; } }
			internal override void Startup() { }
			internal override void Render(float position) { }
			internal override void RenderStart() { }
		}

		readonly List<Slot> _slots = new List<Slot>(); // ordered by start time, then by insertion
		float _lastStart;

		internal Sequence() { }

		internal override float LoopDuration
		{
			get
			{
				float end = 0f;
				for (int i = 0; i < _slots.Count; i++)
				{
					float e = _slots[i].start + _slots[i].tween.NestedDuration;
					if (e > end) end = e;
				}
				return end;
			}
		}

		internal override void Startup() { }

		// Sequences play their time line linearly.
		internal override void Render(float position)
		{
			for (int i = 0; i < _slots.Count; i++)
			{
				Slot s = _slots[i];
				if (position < s.start) break;
				Tween child = s.tween;
				if (child.complete) continue;
				float local = position - s.start;
				float full = child.NestedDuration;
				child.GotoElapsed(local < full ? local : full);
				if (killed || complete) return;
			}
		}

		internal override void RenderStart()
		{
			for (int i = _slots.Count - 1; i >= 0; i--)
			{
				_slots[i].tween.Rewind();
			}
		}

		bool CanTake(Tween t)
		{
			if (t == null || t == this || killed) return false;
			if (t.killed || t.parent != null || t.started)
			{
				UnityEngine.Debug.LogWarning("DOTween: a tween that is killed, nested or already started cannot be added to a Sequence");
				return false;
			}
			return true;
		}

		void Place(float at, Tween t)
		{
			if (at < 0f) at = 0f;
			t.parent = this;
			t.playing = false;
			t.elapsed = 0f;
			int index = _slots.Count;
			while (index > 0 && _slots[index - 1].start > at) index--;
			_slots.Insert(index, new Slot { start = at, tween = t });
			_lastStart = at;
		}

		internal void Append(Tween t)
		{
			if (CanTake(t)) Place(LoopDuration, t);
		}

		internal void Join(Tween t)
		{
			if (CanTake(t)) Place(_lastStart, t);
		}

		internal void Insert(float at, Tween t)
		{
			if (CanTake(t)) Place(at, t);
		}

		internal void AppendCallback(TweenCallback callback)
		{
			if (killed || callback == null) return;
			var point = new CallbackPoint();
			point.onComplete = callback;
			Place(LoopDuration, point);
		}
	}
}
