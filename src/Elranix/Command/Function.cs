/*
 * Steps over a function definition in normal flow. The pointer moves to the first endfunction line
 * at or after the current one, with no nesting count.
 */
namespace Elranix.Command {

	public class Function : BaseCommand {
		
		public Function(IInterpreterAccessor accessor) : base(accessor) {}

		public override void Execute(Process process, ArgsStack args) {
			while("endfunction" != _src[process.ptr].Command()) { process.ptr++; }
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
