/*
 * Runs children one after another: each child's completion or interrupt advances the position and
 * starts the next child. The list completes once the position passes the last child, or at once if
 * the list is empty.
 */
using System;

namespace SceneSuite.Commands
{
	public class SerialList : CommandList
	{
		public SerialList () : base ()
		{
		}

		protected void Next ()
		{
			if (this.State != CommandState.EXECUTING || this._isInterrupting) {
				return;
			}

			_position++;
			_CompleteProgress ();
		}

		public override void Interrupt ()
		{
			if (this.State != CommandState.EXECUTING) {
				return;
			}

			// Stops Next from starting the following child when the current child reports its
			// interrupt.
			this._isInterrupting = true;
			this._commands[_position].Interrupt ();

			base.Interrupt ();
		}

		protected override void _CompleteProgress ()
		{
			if (this.State != CommandState.EXECUTING) {
				return;
			}

			if (_position < _commands.Count) {
				_commands [_position].AddOnInterrupt (this.Next);
				_commands [_position].AddOnComplete (this.Next);
				_commands [_position].Execute ();
			} else {
				base._CompleteProgress ();
			}
		}
	}
}
