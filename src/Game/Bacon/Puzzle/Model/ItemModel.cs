using UnityEngine;
namespace Game.Bacon.Puzzle.Model
{
	#region ItemReiryoku
	// データ構造
	#endregion
	
	public class ItemModel
	{

		/// <summary>
		/// Filled by callers; the constructor that takes a rarity does not store it.
		/// </summary>
		public ItemRarity rarity;

		public ItemModel ()
		{
		}

		public ItemModel (ItemRarity rarity)
		{
		}
	}
}
