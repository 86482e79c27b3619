/*
 * The story result variant that SingleEventIndexModel's CreateStoryResultModel factory returns.
 */
namespace Game.Model
{
	public class SingleStoryResultModel : StoryResultModel
	{
		public SingleStoryResultModel() : base()
		{
		}
	}
}
