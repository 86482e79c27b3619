namespace Elranix.Command {

	/// <summary>
	/// Ends a forked process: kills it, so its loop ends and removes it, without finishing the
	/// interpreter.
	/// </summary>
	public class EndFork : BaseCommand {

		public EndFork(IInterpreterAccessor accessor) : base(accessor) {}

		public override void Execute(Process process, ArgsStack args) {
			process.kill = true;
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
