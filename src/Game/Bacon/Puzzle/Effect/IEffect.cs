/*
 * A playable, stoppable effect identified by a settable string key.
 */
namespace Game.Bacon.Puzzle.Effect
{
	public interface IEffect
	{
		string key { get; set; }
		void Play();
		void Stop();
	}
}
