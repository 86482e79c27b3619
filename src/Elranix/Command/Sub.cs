/*
 * Calls a user function by name and argument count. It saves the call line on ptrStack, opens a
 * child heap scope and jumps to the function line. It then binds each call argument to the
 * parameter at the same position there, and EndFunction later undoes the first two steps.
 */
namespace Elranix.Command {

  public class Sub : BaseCommand {

    public Sub(IInterpreterAccessor accessor) : base(accessor) {}

    public override void Execute(Process process, ArgsStack args) {
      // A raw name of add with two more arguments looks up add__2__, so each argument count is a
      // separate entry.
      string fname = args.RawString(0) + "__" + (args.Count - 1) + "__";
      if(! pi.functionPtrDict.ContainsKey(fname)) {
        pi.Error(args.RawString(0) + " 関数は定義されていないか、引数の数が異なります");
        return;
      }

      process.ptrStack.Push(process.ptr);
      process.heap = process.heap.Push();
      process.ptr = pi.functionPtrDict[fname];

      for(int i = 1; i < args.Count; i++) {
        string key = _src[process.ptr].args[i].arg;
        string value = string.Empty;
        // A colon-prefixed parameter takes the call argument's raw string; any other parameter
        // takes its evaluated string. Both are read with the heap ArgsStack captured, not the new
        // scope.
        if(key.StartsWith(":")) {
          key = key.TrimStart(new char[]{':'});
          value = args.RawString(i);
        } else {
          value = args.String(i);
        }
        float f = 0f;
        Token t;
        // Text that parses as a float, such as 3.5, becomes a NumberLiteral; anything else becomes
        // a StringLiteral.
        if(float.TryParse(value, out f)) {
          t = new NumberLiteral(f);
        } else {
          t = new StringLiteral(value);
        }
        // Dictionary.Add throws if two parameters share a name.
        process.heap.heap.Add(key, t);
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
