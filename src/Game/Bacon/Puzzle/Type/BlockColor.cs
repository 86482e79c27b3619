/*
 * Block colors are numbered from 0; Num counts them (six), and None is -1.
 */
namespace Game.Bacon.Puzzle.Type
{
    /// <summary>
    /// 各ブロック
    /// </summary>
    public enum BlockColor
    {
        None = -1,
        Blue = 0,
        Yellow,
        Red,
        Green,
        Orange,
        Purple,
        Num,
    }
}
