// Stand-in for DOTween's DOTween class (DOTween is not available here): creates tweens and sequences and
// keeps the list of top-level tweens, which a hidden "[DOTween]" object (DontDestroyOnLoad) updates in
// its Update with Time.deltaTime, or Time.unscaledDeltaTime for SetUpdate(true). A tween whose target
// has been destroyed is dropped quietly; one whose setter fails (what it sets was destroyed) is killed with a
// warning, as DOTween's safe mode does; an exception in a callback is logged and kills that tween only.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTween
	{
		static readonly List<Tween> s_active = new List<Tween>();
		static readonly List<Tween> s_frame = new List<Tween>();
		static DOTweenRunner s_runner;

		// ---- creation ----

		/// <summary>Tweens a float from the getter's value (read when the tween starts) to endValue.</summary>
		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			float start = 0f;
			var t = new Tweener(duration,
				() => start = getter(),
				e => setter(Lerp(start, endValue, e)));
			return Register(t);
		}

		/// <summary>Tweens a Color from the getter's value (read when the tween starts) to endValue.</summary>
		public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{
			Color start = default(Color);
			var t = new Tweener(duration,
				() => start = getter(),
				e => setter(new Color(
					Lerp(start.r, endValue.r, e),
					Lerp(start.g, endValue.g, e),
					Lerp(start.b, endValue.b, e),
					Lerp(start.a, endValue.a, e))));
			return Register(t);
		}

		/// <summary>A virtual tween: calls the setter with values from startValue to endValue.</summary>
		public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
		{
			var t = new Tweener(duration, null, e => setter(Lerp(startValue, endValue, e)));
			return Register(t);
		}

		/// <summary>An empty sequence, playing from the next update.</summary>
		public static Sequence Sequence()
		{
			return Register(new Sequence());
		}

		// ---- control of all tweens ----

		/// <summary>Kills the tweens whose target is targetOrId (or the tween itself, when a tween is given).</summary>
		public static int Kill(object targetOrId, bool complete = false)
		{
			if (targetOrId == null) return 0;
			int n = 0;
			foreach (Tween t in Snapshot())
			{
				if (t.killed || t.parent != null) continue;
				if (!ReferenceEquals(t, targetOrId) && !Equals(t.target, targetOrId)) continue;
				if (complete) t.ForceComplete();
				t.killed = true;
				t.playing = false;
				n++;
			}
			Sweep();
			return n;
		}

		/// <summary>Pauses every tween.</summary>
		public static int PauseAll()
		{
			int n = 0;
			foreach (Tween t in s_active)
			{
				if (t.killed || t.parent != null || !t.playing) continue;
				t.playing = false;
				n++;
			}
			return n;
		}

		/// <summary>Plays every paused tween on from where it is.</summary>
		public static int PlayAll()
		{
			int n = 0;
			foreach (Tween t in s_active)
			{
				if (t.killed || t.parent != null || t.playing || t.complete) continue;
				t.playing = true;
				n++;
			}
			return n;
		}

		/// <summary>Sends every tween back to its start and plays it again.</summary>
		public static int RestartAll(bool includeDelay = true)
		{
			int n = 0;
			foreach (Tween t in Snapshot())
			{
				if (t.killed || t.parent != null) continue;
				t.Restart(includeDelay);
				n++;
			}
			return n;
		}

		// ---- machinery ----

		/// <summary>Unclamped blend that gives exactly a at 0 and exactly b at 1.</summary>
		internal static float Lerp(float a, float b, float e)
		{
			return a * (1f - e) + b * e;
		}

		internal static T Register<T>(T t) where T : Tween
		{
			EnsureRunner();
			s_active.Add(t);
			return t;
		}

		static void EnsureRunner()
		{
			if ((object)s_runner != null && s_runner == null)
			{
				// The world was torn down (Runtime.Reset): tweens of the old world go with it.
				foreach (Tween t in s_active) t.killed = true;
				s_active.Clear();
				s_runner = null;
			}
			if ((object)s_runner == null)
			{
				var go = new GameObject("[DOTween]");
				UnityEngine.Object.DontDestroyOnLoad(go);
				s_runner = go.AddComponent<DOTweenRunner>();
			}
		}

		static List<Tween> Snapshot()
		{
			return new List<Tween>(s_active);
		}

		static void Sweep()
		{
			s_active.RemoveAll(t => t.killed || t.parent != null);
		}

		/// <summary>One update of every playing top-level tween.</summary>
		internal static void Tick(float deltaTime, float unscaledDeltaTime)
		{
			s_frame.Clear();
			s_frame.AddRange(s_active);
			for (int i = 0; i < s_frame.Count; i++)
			{
				Tween t = s_frame[i];
				if (t.killed || t.parent != null) continue;
				if (t.TargetDestroyed)
				{
					t.killed = true;
					continue;
				}
				if (!t.playing || t.complete) continue;
				try
				{
					t.GotoElapsed(t.elapsed + (t.independentUpdate ? unscaledDeltaTime : deltaTime));
				}
				catch (Exception e)   // safe mode: an error in a callback or a setter is a warning
				{
					UnityEngine.Debug.LogWarning("DOTween: a tween failed and was killed: " + e);
					t.killed = true;
				}
			}
			s_frame.Clear();
			Sweep();
		}
	}

	/// <summary>The hidden object that drives the tweens from the player loop.</summary>
	internal sealed class DOTweenRunner : MonoBehaviour
	{
		void Update()
		{
			DOTween.Tick(Time.deltaTime, Time.unscaledDeltaTime);
		}
	}
}
