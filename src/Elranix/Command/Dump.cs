/*
 * Execute is empty, and Fast, Skip and Undo all call it, so this command does nothing in any mode.
 */
namespace Elranix.Command {

	public class Dump : BaseCommand {
		
		public Dump(IInterpreterAccessor accessor) : base(accessor) {}

		public override void Execute(Process process, ArgsStack args) {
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
