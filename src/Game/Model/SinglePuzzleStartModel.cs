/*
 * The puzzle start variant that SingleEventIndexModel's CreatePuzzleStartModel factory returns.
 */
namespace Game.Model
{
	public class SinglePuzzleStartModel : PuzzleStartModel
	{
		public SinglePuzzleStartModel() : base()
		{
		}
	}
}
