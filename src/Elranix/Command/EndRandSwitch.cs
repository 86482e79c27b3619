/*
 * Marks the end of a randswitch block for the RandSwitch and Rate scans. Executing it does nothing
 * in any mode.
 */
namespace Elranix.Command {

	public class EndRandSwitch : BaseCommand {
		
		public EndRandSwitch(IInterpreterAccessor accessor) : base(accessor) {}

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
