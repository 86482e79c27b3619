namespace Game.Bacon.Puzzle.Model
{
	using Util;

	/// <summary>
	/// Settings for chibi playback; volume only.
	/// </summary>
	public class ChibiSettingsModel
	{
		public float volume;
	}
}
