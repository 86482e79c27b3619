/*
 * Starts a puzzle by sending only the chosen boost item ids; the session id and the puzzle rule
 * arrive in the reply.
 */
using Game.Bacon.Puzzle.Model;
using System.Collections.Generic;
using ModelSuite;

namespace Game.Model
{
	public class PuzzleStartModel : RESTModel
	{
		public List<string> boostItems;
		// SERVERで設定されるやつですね
		public string puzzleSessionId;
		// SERVERで設定されるやつですね
		public PuzzleRuleModel puzzleRule;

		public PuzzleStartModel() : base()
		{
		}

		public override Dictionary<string, object> ToRequestParam()
		{
			Dictionary<string, object> request = new Dictionary<string, object>();
			request.Add("boostItems", boostItems);
			return request;
		}
	}
}
