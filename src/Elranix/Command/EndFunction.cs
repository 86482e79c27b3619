/*
 * Returns from a call made by Sub. It pops the saved call line back into ptr and drops the local
 * scope: Pop clears that scope's variables and hands back the parent heap.
 */
namespace Elranix.Command {

	public class EndFunction : BaseCommand {
		
		public EndFunction(IInterpreterAccessor accessor) : base(accessor) {}

		public override void Execute(Process process, ArgsStack args) {
			process.ptr			= process.ptrStack.Pop();
			process.heap		= process.heap.Pop();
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
