/*
 * Base for the interpreter's commands. Subclasses built from an interpreter accessor override
 * Execute, while the delegate constructor wraps a plain Action that Execute invokes if one was
 * added. Fast, Skip and Undo all fall back to Execute unless overridden.
 */
namespace Elranix.Command {

	public class BaseCommand {
		protected IInterpreterAccessor pi;

		public BaseCommand(IInterpreterAccessor interpreter) {
			pi = interpreter;
		}

		public BaseCommand(System.Action<Process, ArgsStack> method) {
			_method += method;
		}

		private event System.Action<Process, ArgsStack> _method;

		protected SequenceSource _src {
			get { return pi.source; }
		}

		public virtual void Execute(Process process, ArgsStack args) {
			if(_method != null) { _method.Invoke(process, args); }
		}

		public virtual void Fast(Process process, ArgsStack args) {
			Execute(process, args);
		}

		public virtual void Skip(Process process, ArgsStack args) {
			Execute(process, args);
		}

		public virtual void Undo(Process process, ArgsStack args) {
			Execute(process, args);
		}
	}
}
