using UnityEngine;
namespace Game.Bacon.Puzzle.Model
{
	#region ItemReiryoku
	// データ構造
	#endregion
	
	public class ItemModel
	{

		/// <summary>
		/// Filled by callers or by the constructor that takes a rarity.
		/// </summary>
		public ItemRarity rarity;

		public ItemModel ()
		{
		}

		public ItemModel (ItemRarity rarity)
		{
			this.rarity = rarity;
		}
	}
}
