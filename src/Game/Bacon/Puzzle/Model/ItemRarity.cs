/*
 * Item rarity ranks start at 1, so 0 matches no member.
 */
namespace Game.Bacon.Puzzle.Model
{
	// アイテムのレア度
	public enum ItemRarity
	{
		Normal = 1,
		Rare = 2,
        SuperRare = 3,
	}
}
