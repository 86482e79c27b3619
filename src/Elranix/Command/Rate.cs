/*
 * Ends a chosen randswitch branch. When the pointer reaches the next rate line, it skips to the
 * matching endrandswitch, counting nested randswitch blocks.
 */
namespace Elranix.Command {

	public class Rate : BaseCommand {

		public Rate(IInterpreterAccessor accessor) : base(accessor) {}

		public override void Execute(Process process, ArgsStack args) {
			int count = 1;
			while(0 < count) {
				process.ptr++;
				
				if("randswitch" == _src[process.ptr].Command()) { count++; }
				if("endrandswitch" == _src[process.ptr].Command()) { count--; }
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
