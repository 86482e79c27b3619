/*
 * Asks the interpreter to remove the process whose name is the evaluated first argument, the same
 * name Fork uses when it starts a process.
 */
namespace Elranix.Command {

	public class KillFork : BaseCommand {

		public KillFork(IInterpreterAccessor accessor) : base(accessor) {}

		public override void Execute(Process process, ArgsStack args) {
			pi.RemoveProcess(args.String(0));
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
