namespace Elranix.Command {

	/// <summary>
	/// Marks the process killed, so its loop ends and removes it, and calls Finish with the
	/// optional first argument, empty by default.
	/// </summary>
	public class End : BaseCommand {
		
		public End(IInterpreterAccessor accessor) : base(accessor) {}

		public override void Execute(Process process, ArgsStack args) {
			process.kill = true;
			pi.Finish(args.String(0, string.Empty));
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
