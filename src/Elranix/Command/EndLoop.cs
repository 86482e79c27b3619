/*
 * Closes a loop body. It pops the loop line saved by Loop and sets ptr one before it, so the loop
 * line runs again once the pointer advances.
 */
namespace Elranix.Command {

	public class EndLoop : BaseCommand {
		
		public EndLoop(IInterpreterAccessor accessor) : base(accessor) {}

		public override void Execute(Process process, ArgsStack args) {
			process.ptr = process.ptrStack.Pop() - 1;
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
