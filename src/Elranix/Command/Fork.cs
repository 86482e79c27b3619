/*
 * Starts a new Process at the line after fork, named by the first argument and given the current
 * heap object. This process's pointer then moves to the matching endfork, counting nested forks,
 * so only the new process runs the block.
 */
namespace Elranix.Command {

	public class Fork : BaseCommand {

		public Fork(IInterpreterAccessor accessor) : base(accessor) {}

		public override void Execute(Process process, ArgsStack args) {
			pi.AddProcess(new Process(process.ptr + 1, args.String(0), process.heap));

			int count = 1;
			while(0 < count) {
				process.ptr++;

				if("fork" == _src[process.ptr].Command()) { count++; }
				else if("endfork" == _src[process.ptr].Command()) { count--; }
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
