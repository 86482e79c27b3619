/*
 * Holds the parameters for starting or resuming a story episode and resolves master data through
 * the GameInstance singleton. Setting startModel or resumeModel stores that model and copies its
 * session id into sessionId. The taps and choice getters then read whichever model was set, and
 * fall back to defaults when neither was. A non-empty eventType routes the home, chapter and
 * episode lookups through that event's tables; otherwise the regular master tables are used.
 * chapterId, episodeGroup and episodeId must be set before chapter, episode or
 * isLastEpisodeOfChapter are read.
 */
namespace Game.Bacon.Novel
{
	using Engine.Common;
	using Game.Model;
	
	public class StoryInitializer
	{
		public string define;
		public string story;
		/// <summary>
		/// Write-only; the value must be non-null, because its session id is read as soon as it is
		/// assigned.
		/// </summary>
		public StoryStartModel startModel{
			set{
				_startModel = value;
				sessionId = _startModel.episodeSessionId;
			}
		}
		private StoryStartModel _startModel = null;
		public StoryResumeModel resumeModel{
			set{
				_resumeModel = value;
				sessionId = _resumeModel.sessionId;
			}
		}
		private StoryResumeModel _resumeModel = null;
		public HomeIndexModel homeModel{
			get{
				if(!string.IsNullOrEmpty(eventType)){
					return Singleton<GameInstance>.instance.eventModel(eventType, eventId);
				}else{
					return Singleton<GameInstance>.instance.homeModel;
				}
			}
		}
		public string sessionId;
		public int targetCharacterId;
		public MasterModel.ChapterModel chapter{
			get{
				if(string.IsNullOrEmpty(eventType)){
					return Singleton<GameInstance>.instance.masterModel.chapter[chapterId];
				}else{
					return Singleton<GameInstance>.instance.masterModel.eventInfo[eventType].chapter[chapterId];				
				}
			}
		}
		
		public MasterModel.EpisodeModel episode{
			get{
				if(string.IsNullOrEmpty(eventType)){
					return Singleton<GameInstance>.instance.masterModel.episode[episodeGroup][episodeId];
				}else{
					return Singleton<GameInstance>.instance.masterModel.eventInfo[eventType].episode[episodeGroup][episodeId];				
				}
			}
		}

		public string eventType = "";
		public int eventId = 0;
		public string routeCharaId;
		public string chapterId;
		public string episodeGroup;
		public string episodeId;
		public int taps{
			get{
				// -1 means no resume model was set, so there is no saved tap position.
				if(_resumeModel == null)return -1;
				return _resumeModel.taps;
			}
		}

		public int[] choicedIndex{
			get{
				// When both models are set, the start model's choices win; with neither set, an
				// empty array is returned.
				if(_startModel != null)return _startModel.choicesIndexs;
				if(_resumeModel != null)return _resumeModel.choicedIndexs;
				return new int[]{};
			}
		}

		public int[] choicingIndex{
			get{
				if(_resumeModel == null) return new int[]{};
				return _resumeModel.choiceIndexs;
			}
		}


		public bool isLastEpisodeOfChapter{
			get{
				// Episodes in the "mini" group are never treated as the last of a chapter.
				if("mini" == episode.episodeGroup)return false;
				if(!string.IsNullOrEmpty(eventType)){
					return _isLastEpisodeOfChapter(
					    episode as MasterModel.EpisodeModel,
					    Singleton<GameInstance>.instance.masterModel.eventInfo[eventType].episode[episode.episodeGroup]
					);
				}else{
					return _isLastEpisodeOfChapter(
					    episode as MasterModel.EpisodeModel,
					    Singleton<GameInstance>.instance.masterModel.episode[episode.episodeGroup]
					);
				}
			}
		}

		/// <summary>
		/// Scans every episode in the group that shares ep's chapterId and keeps the highest
		/// episodeNo. ep counts as last when nothing in the chapter has a higher number; for
		/// example, with episodes 1, 2 and 3, episode 3 gives true and episode 2 gives false.
		/// </summary>
		private bool _isLastEpisodeOfChapter(
			MasterModel.EpisodeModel ep ,
			System.Collections.Generic.Dictionary<string,MasterModel.EpisodeModel> dict
			)
		{

			int last = ep.episodeNo;

			foreach(var value in dict.Values){
				if(value.chapterId != ep.chapterId)continue;
				last = System.Math.Max(last, value.episodeNo);
			}
			if(last == ep.episodeNo)return true;

			return false;

		}

	}
}
