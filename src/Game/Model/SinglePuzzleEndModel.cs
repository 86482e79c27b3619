/*
 * The puzzle end variant that SingleEventIndexModel's CreatePuzzleEndModel factory returns.
 */
namespace Game.Model
{
	public class SinglePuzzleEndModel : PuzzleEndModel
	{
		public SinglePuzzleEndModel() : base()
		{
		}
	}
}
