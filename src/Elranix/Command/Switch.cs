/*
 * Jumps to the first case at depth one whose first argument, evaluated as a string, equals the
 * switch's first argument. If no case matches, the scan stops on the matching endswitch. Nested
 * switch blocks are stepped over by the depth count.
 */
namespace Elranix.Command {

	public class Switch : BaseCommand {
		
		public Switch(IInterpreterAccessor accessor) : base(accessor) {}

		public override void Execute(Process process, ArgsStack args) {
			int count = 1;
			string str = args.String(0);
			while(0 < count) {
				process.ptr++;

				if("switch" == _src[process.ptr].Command()) { count++; }
				if("endswitch" == _src[process.ptr].Command()) { count--; }

				if(count == 1 && "case" == _src[process.ptr].Command() && str == _src[process.ptr].args[0].StringValue(process.heap)) {
					count = 0;
				}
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
