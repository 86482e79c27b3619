namespace Elranix.Command {

	/// <summary>
	/// Ends a forked process: kills and removes it by name without finishing the interpreter.
	/// </summary>
	public class EndFork : BaseCommand {

		public EndFork(IInterpreterAccessor accessor) : base(accessor) {}

		public override void Execute(Process process, ArgsStack args) {
			process.kill = true;
			pi.RemoveProcess(process.name);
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
