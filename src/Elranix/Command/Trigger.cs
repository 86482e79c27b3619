/*
 * Hands the current process and its arguments to the interpreter's Trigger method, and every mode
 * makes the same call.
 */
namespace Elranix.Command {

	public class Trigger : BaseCommand {

		public Trigger(IInterpreterAccessor accessor) : base(accessor) {}

		public override void Execute(Process process, ArgsStack args) {
			pi.Trigger(process, args);
		}

		public override void Fast(Process process, ArgsStack args) {
			Execute(process, args);
		}

		public override void Skip(Process process, ArgsStack args) {
			Execute(process, args);
		}

		public override void Undo(Process process, ArgsStack args) {
			Execute(process, args);
		}
	}
}
