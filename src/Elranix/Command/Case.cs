/*
 * Runs when a switch body reaches a case line. The pointer advances to the matching endswitch,
 * counting nested switch and endswitch lines, so the branch ends before the next case. All four
 * modes behave the same.
 */
namespace Elranix.Command {

	public class Case : BaseCommand {

		public Case(IInterpreterAccessor accessor) : base(accessor) {}

		public override void Execute(Process process, ArgsStack args) {
			int count = 1;
			while(0 < count) {
				process.ptr++;

				if ("switch" == _src[process.ptr].Command()) { count++; }
				if ("endswitch" == _src[process.ptr].Command()) { count--; }
			}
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
