/*
 * Holds the parameters for opening the map: the route character, the chapter, an optional event,
 * and the episode and chapter ids to unlock.
 */
using System.Collections.Generic;

using Engine.Common;

using Game.Model;
using Game.Bacon.Novel;
using Game.Bacon.View;

namespace Game.Bacon.Map
{
	public class MapInitializer
	{
		public string	    routeCharacterId;
		public int	        chapterNo		= 0;

		public int			eventId;
		public string	    eventType		= null;

		public List<int>    unlockEpisodeId = null;
		public List<int>    unlockMiniEpisodeId = null;
		public List<int>    unlockLastEpisodeId = null;
		public List<int>    unlockChapterId = null;		// 最初に訪問

		public HomeIndexModel	homeModel {
				get {
					// A null or empty eventType selects the main home model. Otherwise the event
					// model for eventType and eventId is used.
					if(!string.IsNullOrEmpty(this.eventType))
						return Singleton<GameInstance>.instance.eventModel(this.eventType, this.eventId);
					return Singleton<GameInstance>.instance.homeModel;
				}
		}
	}
}
