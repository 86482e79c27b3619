/// <summary>
/// キャラクター効果
/// </summary>

namespace Game.Bacon.Puzzle.Common
{
    /// <summary>
    /// Effects a character can trigger: three numbered bomb and energy-drink variants each, plus
    /// AllErase.
    /// </summary>
    public enum CharacterEffect
    {
        RandomBomb1,
        RandomBomb2,
        RandomBomb3,
        EnergyDrink1,
        EnergyDrink2,
        EnergyDrink3,
        AllErase,
    }
}
