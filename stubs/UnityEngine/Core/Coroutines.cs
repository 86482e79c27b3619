// Stand-in for Unity's coroutine types (Unity is not available here): YieldInstruction, Coroutine,
// WaitForSeconds, WaitForEndOfFrame, CustomYieldInstruction and the AsyncOperation base, and the
// scheduler that steps the IEnumerators of MonoBehaviour.StartCoroutine once per frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	/// <summary>A running coroutine; yielding it waits until it has finished.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_root;
		internal string m_methodName;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal bool m_done;
		// what the coroutine waits for
		internal object m_waitFor;
		internal int m_resumeFrame;
		internal float m_resumeTime;
		internal bool m_atEndOfFrame;

		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	/// <summary>A yield target that keeps the coroutine waiting while keepWaiting is true.</summary>
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	/// <summary>Base of asynchronous loads; a coroutine yielding it waits until isDone.</summary>
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_isDone;
		internal float m_progress;

		public AsyncOperation() { allowSceneActivation = true; }

		public virtual bool isDone { get { return m_isDone; } }
		public virtual float progress { get { return isDone ? 1f : m_progress; } }
		public bool allowSceneActivation { get; set; }
		public int priority { get; set; }
	}
}

namespace UnityEngine.StandIn
{
	/// <summary>The coroutine scheduler.</summary>
	internal static class Coroutines
	{
		static readonly List<Coroutine> s_running = new List<Coroutine>();

		internal static void Reset() { s_running.Clear(); }

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (owner.m_destroyed || owner.m_gameObject == null || !owner.m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { m_owner = owner, m_root = routine, m_methodName = methodName };
			c.m_stack.Push(routine);
			s_running.Add(c);
			Step(c);
			return c;
		}

		/// <summary>Runs the coroutine until its next wait (or its end).</summary>
		static void Step(Coroutine c)
		{
			c.m_waitFor = null;
			while (!c.m_done)
			{
				var top = c.m_stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(c);
					return;
				}
				if (c.m_done) return;
				if (!moved)
				{
					c.m_stack.Pop();
					if (c.m_stack.Count == 0) { Finish(c); return; }
					continue;
				}
				object y = top.Current;
				var other = y as Coroutine;
				if (other != null && other.m_done) continue;
				if (y is IEnumerator && !(y is CustomYieldInstruction)) { c.m_stack.Push((IEnumerator)y); continue; }
				c.m_waitFor = y;
				c.m_resumeFrame = Time.frameCount + 1;
				var seconds = y as WaitForSeconds;
				c.m_resumeTime = seconds != null ? Time.time + seconds.m_Seconds : 0f;
				c.m_atEndOfFrame = y is WaitForEndOfFrame;
				return;
			}
		}

		static bool Ready(Coroutine c)
		{
			if (Time.frameCount < c.m_resumeFrame) return false;
			var y = c.m_waitFor;
			var other = y as Coroutine;
			if (other != null) return other.m_done;
			var op = y as AsyncOperation;
			if (op != null) return op.isDone;
			var custom = y as CustomYieldInstruction;
			if (custom != null) return !custom.keepWaiting;
			return !(y is WaitForSeconds) || Time.time >= c.m_resumeTime;
		}

		static void Finish(Coroutine c)
		{
			if (c.m_done) return;
			c.m_done = true;
			s_running.Remove(c);
			// a coroutine waiting for this one goes on at once, as in Unity
			foreach (var w in s_running.ToArray())
				if (!w.m_done && w.m_waitFor == (object)c && !w.m_owner.m_destroyed) Step(w);
		}

		/// <summary>The coroutine pass of a frame (after Update).</summary>
		internal static void Tick()
		{
			foreach (var c in s_running.ToArray())
			{
				if (c.m_done || c.m_atEndOfFrame) continue;
				if (c.m_owner.m_destroyed) { Finish(c); continue; }
				bool ready;
				try { ready = Ready(c); }
				catch (Exception e) { Debug.LogException(e); ready = true; }
				if (ready) Step(c);
			}
		}

		/// <summary>Resumes the coroutines that yielded WaitForEndOfFrame.</summary>
		internal static void EndOfFrame()
		{
			foreach (var c in s_running.ToArray())
			{
				if (c.m_done || !c.m_atEndOfFrame) continue;
				c.m_atEndOfFrame = false;
				if (c.m_owner.m_destroyed) { Finish(c); continue; }
				Step(c);
			}
		}

		internal static void Stop(MonoBehaviour owner, IEnumerator routine, Coroutine coroutine, string methodName)
		{
			foreach (var c in s_running.ToArray())
			{
				if (c.m_owner != (object)owner) continue;
				if ((routine != null && c.m_root == routine) || (coroutine != null && c == coroutine)
					|| (methodName != null && c.m_methodName == methodName))
					Finish(c);
			}
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (var c in s_running.ToArray())
				if (c.m_owner == (object)owner) Finish(c);
		}

		internal static int Count { get { return s_running.Count; } }
	}
}
