/*
 * Creates the variable named by the first argument's raw string in the root scope, holding a new
 * Literal. This happens whichever scope the process is in, and it replaces any root value of that
 * name.
 */
namespace Elranix.Command {

  public class Global : BaseCommand {

    public Global(IInterpreterAccessor accessor) : base(accessor) { }

    public override void Execute(Process process, ArgsStack args) {
      process.heap.RootSet(args.RawString(0), new Literal());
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
