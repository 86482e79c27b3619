/*
 * Marks the end of a switch block. Switch and Case scan forward to it, and executing it does
 * nothing in any mode.
 */
namespace Elranix.Command {

	public class EndSwitch : BaseCommand {
		
		public EndSwitch(IInterpreterAccessor accessor) : base(accessor) {}

		public override void Execute(Process process, ArgsStack args) {}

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
