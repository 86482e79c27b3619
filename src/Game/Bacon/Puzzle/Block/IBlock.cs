namespace Game.Bacon.Puzzle.Block
{
	/// <summary>
	/// Marks a puzzle block (AbstractBlock and its subclasses). Callers use the block classes
	/// themselves, so the interface asks for no members.
	/// </summary>
	public interface IBlock
	{
	}
}
