/*
 * Closes a while body. It pops the while line pushed by While and sets ptr one before it, so the
 * condition is tested again once the pointer advances.
 */
namespace Elranix.Command {

	public class EndWhile : BaseCommand {
		
		public EndWhile(IInterpreterAccessor accessor) : base(accessor) {}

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
