/*
 * When the pointer reaches an else line, the pointer advances to the matching endif, counting
 * nested if lines. This way the else branch is stepped over after a true branch has run.
 */
namespace Elranix.Command {

	public class Else : BaseCommand {
		
		public Else(IInterpreterAccessor accessor) : base(accessor) {}

		public override void Execute(Process process, ArgsStack args) {
			int count = 1;
			while(0 < count) {
				process.ptr++;
				
				if("if" == _src[process.ptr].Command()) { count++; }
				else if("endif" == _src[process.ptr].Command()) { count--; }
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
