namespace Elranix.Command {

	public class Loop : BaseCommand {
		
		public Loop(IInterpreterAccessor accessor) : base(accessor) {}

		public override void Execute(Process process, ArgsStack args) {
			string key = "__loopstack__" + process.ptr + "__";
			if(!process.heap.Defined(key)) { process.heap.Set(key, new NumberLiteral(args.Int(0))); }
			process.ptrStack.Push(process.ptr);
			int count = (int)process.heap.Get(key).Value(process.heap);

			// With loop 3 the stored count reads 3, 2, 1 and then 0, so the body runs three times
			// and the fourth visit removes the key and skips to the matching endloop. With loop 0
			// the body never runs.
			if(0 != count) {
				count--;
				process.heap.Set(key, new NumberLiteral(count));
			} else {
				process.heap.Unset(key);

				int level = 1;
				while(0 < level) {
					process.ptr++;
					if("loop" == _src[process.ptr].Command()) { level++; }
					else if("endloop" == _src[process.ptr].Command()) { level--; }
				}
				process.ptrStack.Pop();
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
