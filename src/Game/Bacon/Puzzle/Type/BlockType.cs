namespace Game.Bacon.Puzzle.Type
{
    public enum BlockType
    {
        /// <summary>
        /// Bomb and CrossBomb come from 4 and 5 matches.
        /// </summary>
        Normal,
        Item,
        Drink,
        Character,
        Bomb,
        CrossBomb,
        /// <summary>
        /// Another name for Normal: a plain block with no special effect.
        /// </summary>
        None = Normal,
    }
}
