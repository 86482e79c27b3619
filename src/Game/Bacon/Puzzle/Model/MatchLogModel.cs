/*
 * Per-match log entry filled by MatchModel.MatchLog; matchScoreId holds the MatchType number as
 * text.
 */
using UnityEngine;
namespace Game.Bacon.Puzzle.Model
{
	#region ItemReiryoku
	// データ構造
	#endregion

	public class MatchLogModel
	{
		public string matchScoreId;
		public int remove;
		public int combo;
		public int score;

		public MatchLogModel ()
		{
		}
	}
}
