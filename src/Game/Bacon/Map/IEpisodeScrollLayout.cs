/*
 * A single call that lays out an episode scroll view.
 */
using UnityEngine;

namespace Game.Bacon.Map
{
	public interface IEpisodeScrollLayout
	{
		void Layout();
	}
}
