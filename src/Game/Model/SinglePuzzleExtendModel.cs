/*
 * The puzzle extend variant that SingleEventIndexModel's CreatePuzzleExtendModel factory returns.
 */
namespace Game.Model
{
	public class SinglePuzzleExtendModel : PuzzleExtendModel
	{
		public SinglePuzzleExtendModel() : base()
		{
		}
	}
}
