namespace Game.Bacon.Puzzle.Model
{
    /// <summary>
    /// A block's stage in the swap, match, clear and refill cycle.
    /// </summary>
    public enum BlockState
    {
        Wait,
        Move,
        Change,
        Match,
        Burst,
        Remove,
        Destroy,
        Fall,
        Generate,
        /// <summary>
        /// Another name for Wait, the idle state that swaps, matches and drink taps look for.
        /// </summary>
        None = Wait,
    }
}
