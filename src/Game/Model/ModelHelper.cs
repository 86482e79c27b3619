/*
 * Runs the client side of story flows and resolves event banner URLs. UnlockStory, StartStory and
 * ResumeStory each block UI input, build a request model from the home model's factory and hand
 * off to a coroutine on the given view. Those coroutines wait on the request and restore input on
 * failure. On success they either update the home model and call back, or fill a StoryInitializer
 * and move to the Story scene. LoadStory fetches the define script and the episode script with
 * retries, and shows an error popup and goes home when the retries run out. The banner URL helpers
 * all go through FetchEventInfoModel and return null when it does.
 */
using Engine.Common;
using Game.Bacon.Novel;
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI.Dialog;
using Game.Bacon.View;
using Game.Manager;
using static Game.Model.MasterModel;
using SceneSuite;
using System.Collections;
using UnityEngine;

namespace Game.Model
{
	public static class ModelHelper
	{
		/// <summary>
		/// Image kind codes sent as strings in PresentModel.image.type ("1" skill, "2" item): the
		/// server's codes as this project has them (stubs/Server/Data).
		/// </summary>
		public enum StorageImageDataType
		{
			SKILL = 1,
			ITEM = 2,
		}

		/// <summary>
		/// Disables UI input until the unlock finishes. A condition_index below zero sends unlock
		/// group 0 and reduces no release items.
		/// </summary>
		public static void UnlockStory(MonoBehaviour view, HomeIndexModel updating_home, string event_type, string event_id, EpisodeNodeModel episode, int condition_index, System.Action oncomplete)
		{
			UICameraSet.EnableUI(false);
			StoryUnlockModel unlock_model = updating_home.CreateStoryUnlockModel();
			unlock_model.episodeGroup = episode.master().episodeGroup;
			unlock_model.episodeId = int.Parse(episode.episodeId);
			unlock_model.unlockGroup = 0;
			if (0 <= condition_index)
			{
				// The unlock group id is the chosen condition group's id string parsed as an
				// integer, so that id must be numeric.
				unlock_model.unlockGroup = int.Parse(episode.master().unlockConditions[condition_index].id);
			}

			// The same condition group, or null for a negative index, goes to the coroutine so
			// that it knows which release items to deduct.
			view.StartCoroutine(UnlockStoryProcess(unlock_model, updating_home, (0 <= condition_index) ? episode.master().unlockConditions[condition_index] : null, view, oncomplete));
		}

		private static IEnumerator UnlockStoryProcess(StoryUnlockModel start_model, HomeIndexModel updating_home, UnlockConditionGroupModel unlock, MonoBehaviour view, System.Action oncomplete)
		{
			yield return view.StartCoroutine(start_model.Build());

			// On failure oncomplete is not called, and updating_home keeps its release item
			// counts.
			if (!start_model.IsSuccess())
			{
				Debug.LogWarning("Story : unlock failed");
				Debug.Log((start_model.GetMeta().rawData as WWW).text);
                ContentFade.FadeIn(null, 0.25f);
				UICameraSet.EnableUI(true);
				yield break;
			}

			// After a successful unlock, each release_item condition's num is subtracted from the
			// matching stock in updating_home, so the caller's home model reflects the spent
			// items. Diamond conditions change nothing here.
			if (null != unlock)
			foreach (var cond in unlock.conditions)
			{
				if ("release_item" == cond.type)
				{
					updating_home.releaseItem[cond.itemId].num -= cond.num;
				}
			}

            UICameraSet.EnableUI(true);
            oncomplete();
		}

		/// <summary>
		/// Fills initializer.define and then initializer.story, each by calling StoryLoader until
		/// it returns non-empty text. When a load gives up, the field it was loading and any later
		/// one stay null, and the caller checks for that.
		/// </summary>
		private static IEnumerator LoadStory(StoryInitializer initializer, MonoBehaviour view, string event_id, EpisodeModel episode)
		{
			// 初期化前のローディング画面呼び出し
			LoadingView.instance.Show();

			// defineの取得
			#region
			string define = null;
			bool define_process = false;
			// Each failure callback lowers the counter, and the loop gives up once it drops below
			// zero. Starting at 10, the 11th failure reaches -1 and ends the load.
			int define_retry = 10;
			while(string.IsNullOrEmpty(define))
			{
				StoryLoader.Load(view, "define", delegate(string obj) {
					define = obj;
					define_process = true;
				}, delegate(WWW obj) {
					Debug.LogWarning("Story : define load failed");
					define_retry -= 1;
					define_process = true;
				});
				// StoryLoader reports through callbacks, so the coroutine polls the flag once per
				// frame until either callback has fired, then resets it for the next attempt.
				while (!define_process)
				{
					yield return null;
				}
				define_process = false;
				if (define_retry < 0)
				{
					// ローディング画面を隠す
					LoadingView.instance.Hide();

					// 取得失敗したらホームへ戻る
					DialogStack.instance.PushCommonPopup(
						"エラー",
						"ストーリーの読み込みに失敗しました",
						delegate () {
							// Returns to the Home scene (also from the episode map, one level deeper).
							SceneId scene = new SceneId("/Game/Home");
							SceneMediator.GetInstance().Goto(scene);
						}
					);
					yield break;
				}
			}
			initializer.define = define;
			#endregion

			// episodeの取得
			#region
			string story = null;
			bool story_process = false;
			int story_retry = 10;
			// The script path depends on event_id, which must be a numeric string; 0 selects the
			// main folder.
			string filename = episode.filename(int.Parse(event_id));
			while(string.IsNullOrEmpty(story))
			{
				StoryLoader.Load(view, filename, delegate(string obj) {
					story = obj;
					story_process = true;
				}, delegate(WWW obj) {
					Debug.LogWarning("Story : story load failed");
					story_retry -= 1;
					story_process = true;
				});
				while (!story_process)
				{
					yield return null;
				}
				story_process = false;
				if (story_retry < 0)
				{
					// ローディング画面を隠す
					LoadingView.instance.Hide();
					DialogStack.instance.PushCommonPopup(
						"エラー",
						"ストーリーの読み込みに失敗しました",
						delegate() {
							SceneId scene = new SceneId("/Game/Home");
							SceneMediator.GetInstance().Goto(scene);
						}
					);
					yield break;
				}
			}
			initializer.story = story;
			#endregion
		}

		/// <summary>
		/// An episode with no unlock conditions is sent with unlockFlag auto_unlock.
		/// </summary>
		public static void StartStory(MonoBehaviour view, HomeIndexModel home, string event_type, string event_id, RouteNodeModel route, EpisodeNodeModel episode)
		{
			UICameraSet.EnableUI(false);
			StoryStartModel start_model = home.CreateStoryStartModel();
			start_model.episodeGroup = episode.master().episodeGroup;
			start_model.episodeId = int.Parse(episode.episodeId);
			if (0 == episode.master().unlockConditions.Count)
			{
				start_model.unlockFlag = "auto_unlock";
			}
			view.StartCoroutine(StartStoryProcess(start_model, view, event_type, event_id, route, episode));
		}

		private static IEnumerator StartStoryProcess(StoryStartModel start_model, MonoBehaviour view, string event_type, string event_id, RouteNodeModel route, EpisodeNodeModel episode)
		{
			// The scripts are loaded before the start request is queued, so a failed load never
			// sends the start request.
			StoryInitializer initializer = new StoryInitializer();
			// 必要な情報の取得
			yield return view.StartCoroutine(LoadStory(initializer, view, event_id, episode.master()));

			// A failed load leaves define or story empty. The error popup has already navigated home, so
			// this only restores input.
			if (string.IsNullOrEmpty(initializer.define) || string.IsNullOrEmpty(initializer.story))
			{
				UICameraSet.EnableUI(true);
				yield break;
			}

			// The start request is queued on LoadingView and sent by Flush, which is awaited next.
			LoadingView.instance.RequestModel<StoryStartModel>(start_model);

			// ローディング画面が終わるまで待つ
			yield return view.StartCoroutine(LoadingView.instance.Flush());

			if (!start_model.IsSuccess())
			{
				Debug.LogWarning("Story : start failed");
				Debug.Log((start_model.GetMeta().rawData as WWW).text);
				Debug.Log((start_model.GetMeta().rawData as WWW).error);
				UICameraSet.EnableUI(true);
				yield break;
			}

			// 再生情報の取得
			initializer.startModel = start_model;

			initializer.eventType = event_type;
			initializer.eventId = int.Parse(event_id);
			initializer.routeCharaId = route.charaId;
			initializer.chapterId = episode.master().chapterId;
			initializer.episodeId = episode.episodeId;
			initializer.episodeGroup = episode.episodeGroup;
			// For an event episode the target character comes from the event model. For the main
			// story, where event_id is 0, it comes from the user's own targetCharaId.
			if (0 < int.Parse(event_id))
			{
				initializer.targetCharacterId = int.Parse(GameInstance.instance.eventModel(event_type, int.Parse(event_id)).targetCharacter);
			}
			else
			{
				initializer.targetCharacterId = int.Parse(UserDataManager.instance.userModel.targetCharaId);
			}

			ContentFade.FadeOut(delegate() {
				UICameraSet.EnableUI(true);
			}, 0.25f);
			// The Story scene path is taken from two levels above the current scene, and the
			// filled initializer travels as the scene query's extra object.
			SceneId next_scene_id = new SceneId(SceneMediator.GetInstance().currentSceneId.Parent.Parent.path + "/Story");
			next_scene_id.query.SetExtraObject(initializer);
			SceneMediator.GetInstance().Goto(next_scene_id);
		}

		public static void ResumeStory(MonoBehaviour view, HomeIndexModel home, string event_type = "", int event_id = 0)
		{
			// Without event arguments the main story is resumed (no event type, event id 0).
            //バグの温床になるので遷移したときは操作はブロックしましょう。
		    // 状態遷移の責務は遷移先で実施されます
			UICameraSet.EnableUI(false);
			StoryResumeModel resume_model = home.CreateStoryResumeModel();
			resume_model.userId = UserDataManager.instance.userModel.id;
			resume_model.routeType= event_type;
			resume_model.eventId = event_id;

			view.StartCoroutine(ResumeStoryProcess(resume_model, event_type, event_id, view));
		}

		/// <summary>
		/// Unlike StartStoryProcess, the resume request goes first, because the episode to load is
		/// only known from its reply through episodeMaster.
		/// </summary>
		private static IEnumerator ResumeStoryProcess(StoryResumeModel resume_model, string event_type, int event_id, MonoBehaviour view)
		{
			LoadingView.instance.RequestModel<StoryResumeModel>(resume_model);
			yield return view.StartCoroutine(LoadingView.instance.Flush());

			if (!resume_model.IsSuccess())
			{
				Debug.LogWarning("Story : resume failed");
				Debug.Log((resume_model.GetMeta().rawData as WWW).text);
                ContentFade.FadeIn(null, 0.25f);
				UICameraSet.EnableUI(true);
				yield break;
			}

			StoryInitializer initializer = new StoryInitializer();
			yield return view.StartCoroutine(LoadStory(initializer, view, event_id.ToString(), resume_model.episodeMaster()));
			// The loading view is hidden here whether or not the scripts loaded.
			LoadingView.instance.Hide();
			if (string.IsNullOrEmpty(initializer.define))
			{
				UICameraSet.EnableUI(true);
				yield break;
			}

			initializer.resumeModel = resume_model;
			initializer.chapterId = resume_model.chapterId;
			initializer.episodeId = resume_model.episodeId;
			initializer.episodeGroup = resume_model.episodeGroup;

			initializer.eventType = event_type;
			initializer.eventId = event_id;
			initializer.routeCharaId = resume_model.characterId.ToString();

			ContentFade.FadeOut(delegate() {
				UICameraSet.EnableUI(true);
			}, 0.25f);
            // Resume builds the Story scene path from one level above the current scene, where
            // StartStoryProcess goes two levels up.
            SceneId next_scene_id = new SceneId(SceneMediator.GetInstance().currentSceneId.Parent.path + "/Story");
            next_scene_id.query.SetExtraObject(initializer);
            SceneMediator.GetInstance().Goto(next_scene_id);
		}

		/// <summary>
		/// Each banner or info URL is Constants.rawAssetURL followed by the event model's image
		/// name, or null when FetchEventInfoModel finds no event.
		/// </summary>
		public static string EventLargeBannerImageURL(string event_type, string event_id)
		{
			EventModel eventinfo = FetchEventInfoModel(event_type, event_id);
			if (eventinfo == null)
			{
				return null;
			}
			return Constants.rawAssetURL + eventinfo.GetLargeBannerName();
		}
        public static string EventGitaiLargeBannerImageURL(string event_type, string event_id)
        {
            EventModel eventinfo = FetchEventInfoModel(event_type, event_id);
            if (eventinfo == null)
            {
                return null;
            }
            return Constants.rawAssetURL + eventinfo.GetGitaiLargeBannerName();
        }
		public static string EventMiddleBannerImageURL(string event_type, string event_id)
		{
			EventModel eventinfo = FetchEventInfoModel(event_type, event_id);
			if (eventinfo == null)
			{
				return null;
			}
			return Constants.rawAssetURL + eventinfo.GetMiddleBannerName();
		}
		public static string EventGitaiMiddleBannerImageURL(string event_type, string event_id)
		{
			EventModel eventinfo = FetchEventInfoModel(event_type, event_id);
			if (eventinfo == null)
			{
				return null;
			}
			return Constants.rawAssetURL + eventinfo.GetGitaiMiddleBannerName();
		}
		public static string EventSmallBannerImageURL(string event_type, string event_id)
		{
			EventModel eventinfo = FetchEventInfoModel(event_type, event_id);
			if (eventinfo == null)
			{
				return null;
			}
			return Constants.rawAssetURL + eventinfo.GetSmallBannerName();
		}
		public static string EventGitaiSmallBannerImageURL(string event_type, string event_id)
		{
			EventModel eventinfo = FetchEventInfoModel(event_type, event_id);
			if (eventinfo == null)
			{
				return null;
			}
			return Constants.rawAssetURL + eventinfo.GetGitaiSmallBannerName();
		}
		public static string EventInfoImageURL(string event_type, string event_id)
		{
			EventModel eventinfo = FetchEventInfoModel(event_type, event_id);
			if (eventinfo == null)
			{
				return null;
			}
			return Constants.rawAssetURL + eventinfo.GetInfoImageName();
		}
        public static string EventGitaiInfoImageURL(string event_type, string event_id)
        {
            EventModel eventinfo = FetchEventInfoModel(event_type, event_id);
            if (eventinfo == null)
            {
                return null;
            }
            return Constants.rawAssetURL + eventinfo.GetGitaiInfoImageName();
        }

		/// <summary>
		/// Walks eventInfo[event_type].events[event_id] one level at a time. At the first null or
		/// missing level it logs a warning and returns null instead of throwing.
		/// </summary>
		public static MasterModel.EventModel FetchEventInfoModel(string event_type, string event_id){
            if (null == event_type || null == event_id)
            {
                Debug.LogWarning("null param");
                return null;
            }
			if (null == GameInstance.instance.masterModel.eventInfo)
            {
				Debug.LogWarning("master data eventInfo is null");
                return null;
            }
            // マスターデータが古い（存在しない）場合はnullを返す
			if (!GameInstance.instance.masterModel.eventInfo.ContainsKey(event_type))
            {
				Debug.LogWarning("null master event type key : " + event_type);
                return null;
            }
			if (null == GameInstance.instance.masterModel.eventInfo[event_type].events)
            {
				Debug.LogWarning("null master event : " + event_id);
                return null;
            }
			if (!GameInstance.instance.masterModel.eventInfo[event_type].events.ContainsKey(event_id))
            {
				Debug.LogWarning("null master event id key : " + event_id + " , " + event_type);
                return null;
            }
			return GameInstance.instance.masterModel.eventInfo[event_type].events[event_id];
		}
	}
}
