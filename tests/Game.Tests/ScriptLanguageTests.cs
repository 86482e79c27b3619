using System.Collections.Generic;
using Elranix;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	/// <summary>The script-language job: a script given to Interpreter.LoadText runs in the player loop.</summary>
	public class ScriptLanguageTests
	{
		static Interpreter Start(string script, List<string> triggers, List<string> finished, List<string> errors)
		{
			Runtime.Reset();
			var ip = new GameObject("ip").AddComponent<Interpreter>();
			ip.Init();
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
	}
}
