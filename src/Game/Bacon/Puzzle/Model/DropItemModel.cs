/*
 * Pairs a dropped item's rarity with a count of such items.
 */
using UnityEngine;

namespace Game.Bacon.Puzzle.Model
{
	#region ItemReiryoku
	// データ構造
	#endregion

	/// <summary>
	/// ドロップアイテム
	/// </summary>
	public class DropItemModel
	{
		public ItemRarity rarity;
		public int count;
	}
}
