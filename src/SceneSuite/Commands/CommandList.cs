/*
 * Abstract base for lists of child commands, kept in order with a position cursor. The list itself
 * has no action or coroutine, so derived lists drive their children from _CompleteProgress.
 */
using System.Collections.Generic;

namespace SceneSuite.Commands
{
	public abstract class CommandList : Command
	{
		public int Position { 
			get { return _position; }
		}

		public int numCommands {
			get { return _commands.Count; }
		}
			
		protected bool _isInterrupting;
		protected List<Command> _commands;
		protected int _position;

		protected CommandList () : base (null, null) // for abstract class.
		{
		}

		protected override void Init ()
		{
			_commands = new List<Command> ();
			_position = 0;
			base.Init ();
		}

		public virtual void AddCommand (params Command[] cmds)
		{
			_commands.AddRange (cmds);
		}
	}
}
