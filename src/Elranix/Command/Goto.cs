/*
 * Jumps to a label. The first argument is evaluated to a name and looked up in the interpreter's
 * label table. An unknown name leaves the pointer where it is; otherwise ptr becomes the label's
 * line.
 */
namespace Elranix.Command {

	public class Goto : BaseCommand {
		
		public Goto(IInterpreterAccessor accessor) : base(accessor) {}

		public override void Execute(Process process, ArgsStack args) {
			string labelname = args.String(0);
			if(!pi.labelPtrDict.ContainsKey(labelname)) { return; }

			process.ptr = pi.labelPtrDict[labelname];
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
