/*
 * Starts every child at once when executed and completes after each child has completed or been
 * interrupted.
 */
using System;

namespace SceneSuite.Commands
{
	// Parallel List
	public class ParallelList : CommandList
	{
		protected int _numComplete;

		public ParallelList () : base ()
		{
		}
		protected void ChildComp ()
		{
			if (this.State != CommandState.EXECUTING || this._isInterrupting) {
				return;
			}

			_numComplete++;
			// Counts finished children against the total; with three children, the third report
			// makes 3 >= 3 and completes the list.
			if (_numComplete >= _commands.Count) {
				base._CompleteProgress ();
			}
		}

		public override void Interrupt ()
		{
			if (this.State != CommandState.EXECUTING) {
				return;
			}

			// Set first so the interrupt reports that the children send back are not counted as
			// completions.
			this._isInterrupting = true;
			foreach (Command c in this._commands) {
				c.Interrupt ();
			}

			base.Interrupt ();
		}

		protected override void _CompleteProgress ()
		{
			if (this.State != CommandState.EXECUTING) {
				return;
			}

			// execute all commands.
			int length = _commands.Count;
			if (length == 0) {
				base._CompleteProgress ();
				return;
			}
			while (_position < length) {
				_commands [_position].AddOnComplete (this.ChildComp);
				_commands [_position].AddOnInterrupt (this.ChildComp);
				_commands [_position].Execute ();
				_position++;
			}
		}
	}
}
