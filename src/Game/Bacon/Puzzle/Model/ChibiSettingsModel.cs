/*
 * Holds a single float volume setting for the chibi character.
 */
namespace Game.Bacon.Puzzle.Model
{
	public class ChibiSettingsModel
	{
		public float volume;
	}
}
