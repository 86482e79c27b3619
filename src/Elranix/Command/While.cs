/*
 * Tests the first argument on each visit, after pushing the line so EndWhile can jump back. When
 * the argument is nonzero, the body runs and the entry stays on the stack. Otherwise ptr skips to
 * the matching endwhile and the entry is popped, which keeps the stack balanced.
 */
namespace Elranix.Command {

	public class While : BaseCommand {
		
		public While(IInterpreterAccessor accessor) : base(accessor) {}

		public override void Execute(Process process, ArgsStack args) {
			process.ptrStack.Push(process.ptr);
			if(args.Int(0) != 0) { return; }
			
			int count = 1;
			while(0 < count) {
				process.ptr++;

				if("while" == _src[process.ptr].Command()) { count++; }
				else if("endwhile" == _src[process.ptr].Command()) { count--; }
			}
			process.ptrStack.Pop();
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
