/*
 * A nonzero first argument returns at once, so the body runs. Zero advances ptr to the matching
 * endif, or to an else at depth one, counting nested ifs. For example, "if 0" followed by a nested
 * if…endif and then else stops on that outer else.
 */
namespace Elranix.Command {

	public class If : BaseCommand {
		
		public If(IInterpreterAccessor accessor) : base(accessor) {}

		public override void Execute(Process process, ArgsStack args) {
			if(args.Int(0) != 0) { return; }

			int count = 1;
			while(0 < count) {
				process.ptr++;
				
				if("if" == _src[process.ptr].Command()) { count++; }
				else if("endif" == _src[process.ptr].Command()) { count--; }
				else if("else" == _src[process.ptr].Command() && count == 1) { break; }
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
