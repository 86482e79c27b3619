/*
 * A no-op marker. If and Else scan forward to endif lines, and executing one does nothing in any
 * mode.
 */
namespace Elranix.Command {

	public class EndIf : BaseCommand {
		
		public EndIf(IInterpreterAccessor accessor) : base(accessor) {}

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
