/*
 * Sets the interpreter mode to RUN through the accessor. All four modes, Skip included, do the
 * same thing.
 */
namespace Elranix.Command {

	public class EndSkip : BaseCommand {

		public EndSkip(IInterpreterAccessor accessor) : base(accessor) {}

		public override void Execute(Process process, ArgsStack args) {
			pi.SetMode(Interpreter.MODE.RUN);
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
