/*
 * In every mode, sends the first argument to the interpreter's Error output, solved against the
 * process heap and turned to text. With no arguments the list indexer throws.
 */
namespace Elranix.Command {

  public class Console : BaseCommand {

    public Console(IInterpreterAccessor accessor) : base(accessor) { }

    public override void Execute(Process process, ArgsStack args) {
      pi.Error(args[0].ToString(process.heap));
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
