/*
 * Wraps a unit of work as a command with an optional immediate action and an optional coroutine
 * step, both run on one shared MonoBehaviour. RegisterExecutor must be called before any command
 * is constructed. Execute runs the action, then either steps the coroutine to its end or finishes
 * at once. Finishing or Interrupt moves the state out of EXECUTING, stops the coroutines and calls
 * the matching callbacks.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace SceneSuite.Commands
{
	/*
	 * Command Interface
	 * コマンドの処理単位の共通仕様
	 */
	[Serializable]
	public class Command
	{
		/// <summary>
		/// Shared by every command, so registering a new executor replaces it for all of them.
		/// </summary>
		protected static MonoBehaviour executor;

		// Action to execute method
		public VoidMethod _voidMethod;

		// Set execute method array.
		protected IEnumerator _voidMethodEnmr;
		public ExecuteMethod _executeMethod;
		protected IEnumerator _executeMethodEnmr;
		protected IEnumerator _executeProgressEnmr;

		// callbacks container.
		protected List<OnComplete> _onComplete;
		protected List<OnInterrupt> _onInterrupt;

		// Current status of Command.
		private CommandState _state;

		/// <summary>
		/// Throws when no executor has been registered. Init is virtual and runs here, so subclass
		/// overrides of it execute before the subclass constructor body.
		/// </summary>
		public Command (ExecuteMethod em = null, VoidMethod vm = null)
		{
			if (Command.executor == null) {
				throw new ArgumentException ("require executor");
			}

			if (vm != null) {
				_voidMethod = vm;
			}

			if (em != null) {
				_executeMethod = em;
			}
				
			Init ();
		}

		public CommandState State {
			get	{ return _state; }
		}

		public void AddOnComplete (OnComplete onComp)
		{
			_onComplete.Add (onComp);
		}

		public void AddOnInterrupt (OnInterrupt onInterr)
		{
			_onInterrupt.Add (onInterr);
		}

		/*
		 * commandを実行する前に「おまじないメソッド」を呼ぶ。
		 * logic classを継承して継承元のconstructorをコードから呼ぶまでRegisterExecutorのコードを実行するのを忘れるな。
		 */
		public static void RegisterExecutor (MonoBehaviour executor)
		{
			Command.executor = executor;
		}

		// Initialize
		protected virtual void Init ()
		{
			_onComplete = new List<OnComplete> ();
			_onInterrupt = new List<OnInterrupt> ();
			_state = CommandState.IDLING;
		}

		public virtual void Execute ()
		{
			_state = CommandState.EXECUTING;

			if (_voidMethod != null) {
				_voidMethod ();
			}

			// With no coroutine step the command completes synchronously, so completion callbacks
			// fire before Execute returns.
			if (_executeMethod != null) {
				_executeProgressEnmr = _ExecuteProgress ();
				executor.StartCoroutine (_executeProgressEnmr);
			} else {
				_CompleteProgress ();
			}
		}

		public virtual void Interrupt ()
		{
			// Only a running command can be interrupted; idle or finished commands ignore the
			// call.
			if (_state != CommandState.EXECUTING) {
				return;
			}

			_state = CommandState.INTERRUPTING;
			Dispose ();

			foreach (OnInterrupt cb in _onInterrupt) {
				cb ();
			}
		}

		protected virtual IEnumerator _ExecuteProgress ()
		{
			_executeMethodEnmr = _executeMethod ();

			// Re-yields each value of the supplied enumerator so Unity honours its waits, then
			// completes once the enumerator is exhausted.
			while (_executeMethodEnmr.MoveNext()) {
				yield return _executeMethodEnmr.Current;
			}

			_CompleteProgress ();
		}

		protected virtual void _CompleteProgress ()
		{
			// Guards against completing after an interrupt, or completing a second time.
			if (_state != CommandState.EXECUTING) {
				return;
			}

			_state = CommandState.COMPLETE;
			Dispose ();

			foreach (OnComplete cb in _onComplete) {
				cb ();
			}
		}
			
		protected void Dispose ()
		{
			// Remove coroutine.
			if (_executeMethodEnmr != null) {
				Command.executor.StopCoroutine (_executeMethodEnmr);
			}

			if (_executeProgressEnmr != null) {
				Command.executor.StopCoroutine (_executeProgressEnmr);
			}
		}


		// declate container's pattern of function to use.
		public delegate void VoidMethod();
		public delegate IEnumerator ExecuteMethod ();
		public delegate void OnComplete();
		public delegate void OnInterrupt();
	}
}
