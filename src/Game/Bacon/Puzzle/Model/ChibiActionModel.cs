/*
 * Plain data pairing a numeric category and type with voice, serifu and motion strings.
 */
namespace Game.Bacon.Puzzle.Model
{
	public class ChibiActionModel
	{
		public int category;
		public int type;

		public string voice;
		public string serifu;
		public string motion;
	}
}
