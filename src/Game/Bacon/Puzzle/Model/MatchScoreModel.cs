/*
 * Points for one match type; GetMatchScore matches id against the MatchType number.
 */
using UnityEngine;
namespace Game.Bacon.Puzzle.Model
{
	#region ItemReiryoku
	// データ構造
	#endregion
	
	public class MatchScoreModel
	{

		public int id;
		public int type;
		public int score;

		public MatchScoreModel ()
		{
		}
	}
}
