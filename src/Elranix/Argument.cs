/*
 * Wraps a command's raw argument strings so commands can read them as numbers, booleans or
 * strings. Each Argument parses its text into a Token on first use and keeps it. Every value is
 * got by solving that token against a Heap. ArgsStack passes the heap it was built with, so
 * arguments are read against that heap even after process.heap changes.
 */
namespace Elranix {

	public class ArgsStack {
		private string _command;
		private System.Collections.Generic.List<Argument> _args;
		private Heap _heap;

		public ArgsStack(string cmd, Heap heap, System.Collections.Generic.List<Argument> args) {
			_command = cmd;
			_heap = heap;
			_args = args;
		}

		public Argument this[int index] {
			get { return _args[index]; }
		}

		public string command {
			get { return _command; }
		}

		public int Count {
			get { return _args.Count; }
		}

		public void Calc(int index) {
			_args[index].Calc(_heap);
		}

		public bool Bool(int index) {
			return _args[index].BoolValue(_heap);
		}

		public int Int(int index) {
			return _args[index].IntValue(_heap);
		}

		public float Float(int index) {
			return _args[index].FloatValue(_heap);
		}

		public string String(int index) {
			return _args[index].StringValue(_heap);
		}

		public string RawString(int index) {
			return _args[index].RawStringValue(_heap);
		}

    /// <summary>
    /// These overloads return the default when index is at or past Count, so Int(2, 5) on two
    /// arguments gives 5. The overloads without a default let the list indexer throw.
    /// </summary>
    public bool Bool(int index, bool default_value) {
      if(Count <= index) { return default_value; }
      return _args[index].BoolValue(_heap);
    }

    public int Int(int index, int default_value) {
      if(Count <= index) { return default_value; }
      return _args[index].IntValue(_heap);
    }

    public float Float(int index, float default_value) {
      if(Count <= index) { return default_value; }
      return _args[index].FloatValue(_heap);
    }

    public string String(int index, string default_value) {
      if(Count <= index) { return default_value; }
      return _args[index].StringValue(_heap);
    }

    public string RawString(int index, string default_value) {
      if(Count <= index) { return default_value; }
      return _args[index].RawStringValue(_heap);
    }
  }

	public class Argument {
		public string arg;
		public Token token;

		public Argument(string input) {
			arg = input;
			token = null;
		}

		/// <summary>
		/// Parses only once. A null result is not cached, so parsing is tried again on the next
		/// call.
		/// </summary>
		public void Parse() {
			if(token == null) {
				Parser parser = new Parser();
				token = parser.Parse(arg);
			}
		}

		/// <summary>
		/// A leading colon marks text to evaluate. Any other text is returned exactly as written,
		/// without parsing.
		/// </summary>
		public string RawStringValue(Heap heap) {
			if(arg.StartsWith(":")) {
				return StringValue(heap);
			} else {
				return arg;
			}
		}

		public string StringValue(Heap heap) {
			Parse();
			if(token != null) {
				// Solves twice before reading obj, so one level of indirection is followed.
				return token.Solve(heap).Solve(heap).obj.ToString();
			}
			return string.Empty;
		}

		public float FloatValue(Heap heap) {
			Parse();
			if (token != null) {
				return token.Solve(heap).Value(heap);
			}
			return 0;
		}

		public int IntValue(Heap heap) {
			Parse();
			if (token != null) {
				// The float is truncated toward zero: 2.9 gives 2 and -0.7 gives 0.
				return (int)token.Solve(heap).Value(heap);
			}
			return 0;
		}

		public bool BoolValue(Heap heap) {
			// Goes through IntValue, so 0.5 counts as false after truncation.
			return (0 == IntValue(heap)) ? false : true;
		}

		public void Assignment(Heap heap, Argument opr) {
			Parse();
			// The right-hand side is parsed again on each call rather than cached in opr.
			Parser parser = new Parser();
			Token t = parser.Parse(opr.arg);
			token.Solve(heap).Assignment(heap, t);
		}

		public void Calc(Heap heap) {
			Parse();
			token.Solve(heap);
		}

		public string ToString(Heap heap) {
			Parse();
			return token.Solve(heap).ToString();
		}
		
		public override string ToString () {
			Parse();
			return token.ToString();
		}
	}
}
