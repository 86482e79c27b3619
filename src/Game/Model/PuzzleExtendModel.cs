/*
 * Sends a puzzle extend request whose parameters come entirely from RESTModel's own
 * ToRequestParam.
 */
using System.Collections.Generic;
using ModelSuite;

namespace Game.Model
{
	public class PuzzleExtendModel : RESTModel
	{
		public string puzzleSessionId;

		public PuzzleExtendModel() : base()
		{
		}

		public override Dictionary<string, object> ToRequestParam()
		{
			return base.ToRequestParam();
		}
	}
}
