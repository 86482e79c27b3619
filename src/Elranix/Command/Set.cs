/*
 * Solves the first argument's token and throws the result away. The command is run only for what
 * that evaluation changes.
 */
namespace Elranix.Command {

	public class Set : BaseCommand {
		
		public Set(IInterpreterAccessor accessor) : base(accessor) {}

		public override void Execute(Process process, ArgsStack args) {
			args.Calc(0);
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
