/*
 * Response shape for the extras screen: per-character CG albums, per-character profile counters
 * and lists of mini-episode ids, all keyed by strings.
 */
using UnityEngine;
using ModelSuite;
using System.Collections.Generic;

namespace Game.Model {
    public class ExtraIndexModel : RESTModel {

		public class CharacterAlbumModel : ModelSuite.Model {
			public string charaId;
			public AlbumGroupModel main;	
			/// <summary>
			/// Two string keys lead to each event album group, and the group also carries its own
			/// eventId and eventType.
			/// </summary>
			public Dictionary< string, Dictionary< string, AlbumGroupModel > > events;
		}

		public class AlbumGroupModel : ModelSuite.Model {
			public string eventId;
			public string eventType;
			public List< CgStatusModel > cg;
		}

		public class CgStatusModel : ModelSuite.Model {
			public int id;
			public int charaId;
			public string fileName;
			public string title;
			public string explain;
			/// <summary>
			/// Stored as an int rather than a bool.
			/// </summary>
			public int visible;
		}

		public class CharacterProfileModel : ModelSuite.Model {
			public string charaId;
			public TargetInfoModel targetInfo;
		}

		public class TargetInfoModel : ModelSuite.Model {
			public int love;
			public int story;
			public int miniEpisode;
		}

		public Dictionary< string, CharacterAlbumModel > album;
		public Dictionary< string, CharacterProfileModel > profile;
		public Dictionary< string, List< int > > miniEpisode;

    }
}
