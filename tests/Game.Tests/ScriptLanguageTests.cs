/*
 * Tests the Elranix Interpreter's script language by loading small scripts and running them in the
 * player loop. Start resets the runtime and builds a fresh Interpreter. It attaches onTrigger,
 * onFinish and onError to the caller's lists before Run, then waits up to 5 s for a finish or an
 * error. Tests compare the collected triggers and read variables back with HeapValue. Scripts hold
 * one command per line, with arguments separated by tabs.
 */
using System.Collections.Generic;
using System.Linq;
using Elranix;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	/// <summary>The script-language job: a script given to Interpreter.LoadText runs in the player loop.</summary>
	public class ScriptLanguageTests
	{
		/// <summary>
		/// The wait's result is not checked; a script that neither ends nor errors simply leaves
		/// the lists as they are for the test's asserts.
		/// </summary>
		static Interpreter Start(string script, List<string> triggers, List<string> finished, List<string> errors)
		{
			Runtime.Reset();
			var ip = new GameObject("ip").AddComponent<Interpreter>();
			ip.Init();
			// Only the first argument of each trigger is recorded.
			ip.onTrigger += (args, process) => triggers.Add(args.String(0));
			ip.onFinish += arg => finished.Add(arg);
			ip.onError += message => errors.Add(message);
			ip.LoadText(script);
			ip.Run();
			Runtime.RunUntil(() => finished.Count > 0 || errors.Count > 0, 5f);
			return ip;
		}

		[Fact]
		public void ScriptRunsVariablesControlFlowFunctionsForksTriggersAndEnd()
		{
			var triggers = new List<string>();
			var finished = new List<string>();
			var errors = new List<string>();
			// The loop adds 0, 2, 4 and 6, so total is 12 and sum_ok fires. Because total is
			// global, add3 10 then makes it 12+10+3 = 25. The fork fires before the 0.1 s wait
			// ends, giving the trigger order shown.
			var ip = Start(string.Join("\n",
				"global\ttotal",
				"set\t:total=0",
				"set\t:i=0",
				"while\ti<4",
				"set\t:total=total+i*2",
				"set\t:i=i+1",
				"endwhile",
				"if\ttotal==12",
				"trigger\tsum_ok",
				"else",
				"trigger\tsum_bad",
				"endif",
				"function\tadd3\tv",
				"set\t:total=total+v+3",
				"endfunction",
				"add3\t10",
				"fork\tside",
				"trigger\tforked",
				"endfork",
				"wait\t0.1",
				"trigger\t:\"total\"+total",
				"end\tdone"), triggers, finished, errors);

			Assert.Empty(errors);
			Assert.Equal(new[] { "done" }, finished);
			Assert.Equal(new[] { "sum_ok", "forked", "total25" }, triggers);
			Assert.Equal(25f, ip.HeapValue("total"));
		}

		[Fact]
		public void ExpressionsOperatorsFunctionsArraysStringsAndRawText()
		{
			var triggers = new List<string>();
			var finished = new List<string>();
			var errors = new List<string>();
			// Traced: a = 2+12-2 = 12, b = -2+1 = -1, c = 5+1+8 = 14, d[2] is stored as d_2 and e
			// = 8. Comparing a string with a number gives 0 for == and 1 for != in either order.
			var ip = Start(string.Join("\n",
				"set\t:a=2+3*4-(1+1)",
				"set\t:b=-2+7%3",
				"set\t:c=max(3,min(9,5))+abs(-1)+pow(2,3)",
				"set\t:d[2]=4",
				"set\t:e=d_2*2",
				"set\t:f=1<2&&(3>4||2==2)",
				"set\t:g=\"1\"==1",
				"set\t:h=1==\"1\"",
				"set\t:i=\"ab\"==\"ab\"",
				"set\t:j=\"1\"!=1",
				"set\t:k=1!=\"1\"",
				"function\tsay\t:t",
				"trigger\tt",
				"endfunction",
				"say\tOK.",
				"say\tえっ...",
				"trigger\t:\"s\"+a",
				"end"), triggers, finished, errors);

			Assert.Empty(errors);
			// Plain function arguments such as "OK." and "えっ..." pass through as text,
			// unevaluated.
			Assert.Equal(new[] { "OK.", "えっ...", "s12" }, triggers);
			Assert.Equal(new float?[] { 12, -1, 14, 4, 8, 1, 0, 0, 1, 1, 1 },
				new[] { "a", "b", "c", "d_2", "e", "f", "g", "h", "i", "j", "k" }.Select(ip.HeapValue));
		}

		[Fact]
		public void LoopSwitchGotoFunctionScopesAndGlobals()
		{
			var triggers = new List<string>();
			var finished = new List<string>();
			var errors = new List<string>();
			// loop 3 leaves n at 3, so only case 3 fires. The function's local vanishes after it
			// returns, while seen, declared global inside it, keeps 5*2. The goto skips the
			// trigger line.
			var ip = Start(string.Join("\n",
				"set\t:n=0",
				"loop\t3",
				"set\t:n=n+1",
				"endloop",
				"switch\tn",
				"case\t2",
				"trigger\ttwo",
				"case\t3",
				"trigger\tthree",
				"endswitch",
				"function\tf\tx",
				"set\t:local=x",
				"global\tseen",
				"set\t:seen=x*2",
				"endfunction",
				"f\t5",
				"goto\tafter",
				"trigger\tskipped",
				"after:",
				"end"), triggers, finished, errors);

			Assert.Empty(errors);
			Assert.Equal(new[] { "three" }, triggers);
			Assert.Equal(3f, ip.HeapValue("n"));
			Assert.Equal(10f, ip.HeapValue("seen"));
			Assert.Null(ip.HeapValue("local"));
		}

		[Fact]
		public void SkipModeRunsUpToSkipWithoutWaiting()
		{
			var triggers = new List<string>();
			var finished = new List<string>();
			var errors = new List<string>();
			// The script finishes within Start's 5 s limit despite the 30 s wait, so the part
			// before the skip: label runs without waiting and both triggers still fire.
			Start("wait\t30\ntrigger\tskipped\nskip:\nwait\t0.1\ntrigger\trun\nend", triggers, finished, errors);

			Assert.Equal(new[] { "skipped", "run" }, triggers);
			Assert.Single(finished);
		}

		[Fact]
		public void AnEndingForkLeavesTheNewerForkOfItsNameRunningAndBlankCrLfLinesAreDropped()
		{
			var triggers = new List<string>();
			var finished = new List<string>();
			var errors = new List<string>();
			// The lines are CRLF-separated with a blank line between the forks, and no error
			// results. Both forks named side fire: old after 0.2 s, and new after 0.5 s, which is
			// still before the main line's 1 s wait ends.
			Start(string.Join("\r\n",
				"fork\tside",
				"wait\t0.2",
				"trigger\told",
				"endfork",
				"",
				"fork\tside",
				"wait\t0.5",
				"trigger\tnew",
				"endfork",
				"wait\t1",
				"end\tdone"), triggers, finished, errors);

			Assert.Empty(errors);
			Assert.Equal(new[] { "old", "new" }, triggers);
			Assert.Single(finished);
		}
	}
}
