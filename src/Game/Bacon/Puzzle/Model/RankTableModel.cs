/*
 * One rank-table row pairing a rank name with a score and the experience gained.
 */
using UnityEngine;
namespace Game.Bacon.Puzzle.Model
{
	#region ItemReiryoku
	// データ構造
	#endregion

	public class RankTableModel
	{
		public string rank;
		public int score;
		public int gainExp;

		public RankTableModel ()
		{
		}
	}
}
