/*
 * Drives the index screen of a single event as a scene object. OnLoad resets the widgets. OnInit
 * reads type and id from the destined scene's query, checks the event, loads a
 * SingleEventIndexModel through LoadingView, then fills in the labels, the release-item stock
 * icons and the ending icons before scaling the buttons in. The event header is shared between
 * scenes through ExpectedCache under "single_event_header": the first visit sets it up and
 * registers it, and later visits destroy the local copy and use the cached one. The story and work
 * buttons open ChapterMap or WorkTop under the current scene's parent path.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using SceneSuite;
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI;
using Engine.Platform.Unity.NGUI.Dialog;
using Engine.Sound;
using Engine.Common;
using Game;
using Game.Bacon;
using Game.Bacon.View;
using Game.Model;
using static Game.Model.MasterModel;
using Game.Manager;
using Game.Bacon.Map;
using Game.Bacon.Sound;

namespace Game.Bacon.View
{
	public class SingleEvent : SceneObject
	{
		[SerializeField]
		private EventHeaderView header;
		[SerializeField]
		private GameObject	storyButton;
		[SerializeField]
		private GameObject	workButton;
		[SerializeField]
		private InteractionView ruleButton;

		[SerializeField]
		private GameObject itemSrc;
		[SerializeField]
		private GameObject nextReadable;

		[SerializeField]
		private UILabel currentTargetLabel;
		[SerializeField]
		private UILabel currentChapterLabel;
		[SerializeField]
		private UILabel currentEpisodeLabel;
		[SerializeField]
		private UILabel staminaRecoveryLabel;

		[SerializeField]
		private InteractionView status;

		/// <summary>
		/// Taken from the InteractionView on this object in Awake if the field is still unset;
		/// OnLoad makes it fully opaque.
		/// </summary>
		private InteractionView _view;
		/// <summary>
		/// Stays null until OnInit passes both error checks, yet the button handlers, UpdateView,
		/// ShowRule and the Goto methods all dereference it.
		/// </summary>
		private SingleEventIndexModel _model;

		public SingleEvent()
		{
		}

		private void Awake()
		{
			if(_view == null) _view = GetComponent<InteractionView>();

			// If the event model says a story is being read, a StoryResumption dialog asks first:
			// confirm fades out and resumes that story, cancel opens the chapter map as a plain
			// tap would.
			storyButton.GetComponent<InteractionView>().tappedAction += (obj) =>
			{
				if(GameInstance.instance.eventModel(_model.eventType, int.Parse(_model.eventId)).reading)
				{
					Dialog dialog = DialogStack.instance.Push("StoryResumption").OnConfirmPop().OnCancelPop();
					dialog.OnConfirmEvent(()=>
					{
						ContentFade.FadeOut(null);
						ModelHelper.ResumeStory(this, _model, _model.eventType, int.Parse(_model.eventId));
					});
					dialog.OnCancelEvent(()=>
					{
						GotoChapter();
					});
				}
				else
				{
					GotoChapter();
				}

			};
			workButton.GetComponent<InteractionView>().tappedAction += (obj) =>
			{
				GotoWork();
			};

			// The header starts invisible on a first visit so OnInit can fill it and fade it in; a
			// cached header is already shown.
			if(!ExpectedCache.instance.Cached("single_event_header"))
			{
				header.gameObject.GetComponent<UIPanel>().alpha = 0;
			}
		}

		private void Start()
		{
			// Subscribed here and removed in OnDestroy, so a gitai change re-runs UpdateView only
			// while this scene exists.
			UserDataManager.instance.gitaiListener += OnGitai;
		}

		private void Update()
		{
			if(UserDataManager.instance.userModel.currentStamina < UserDataManager.instance.userModel.maxStamina)
			{
				// Splits the remaining time into minutes and seconds, each padded to two digits:
				// 125 gives "02:05".
				staminaRecoveryLabel.text = (UserDataManager.instance.userModel.timeTillStaminaUpdate/60).ToString("00")+":"+(UserDataManager.instance.userModel.timeTillStaminaUpdate%60).ToString("00");
			}
			else
			{
				staminaRecoveryLabel.text = "FULL";
			}
		}

		private void OnDestroy()
		{
			UserDataManager.instance.gitaiListener -= OnGitai;
		}

		public override IEnumerator OnPreLoad()
		{
			yield break;
		}

		public override IEnumerator OnLoad()
		{
			SingletonBehaviour<BackgroundView>.instance.Show();
			SingletonBehaviour<BackgroundView>.instance.ShowOverlayEvent();
			SingletonBehaviour<FooterView>.instance.Show();
			SingletonBehaviour<HeaderView>.instance.Show();

			// A zero-length DOScale collapses both buttons at once so OnInit can grow them back;
			// status stays invisible until ending data fades it in.
			storyButton.transform.DOScale(Vector3.zero, 0f);
			workButton.transform.DOScale(Vector3.zero, 0f);
			status.alpha = 0;
			_view.alpha = 1;
			AudioManagerHolder.instance.audioManager.PlayBGM(BGM.Home.alias(), 0.25f);
			yield break;
		}

		public override IEnumerator OnInit()
		{
			SingletonBehaviour<FooterView>.instance.ShowHome();
			SingletonBehaviour<FooterView>.instance.SetPrevious("/Game/Home");
			while(!ContentFade.FadeCompleted()) yield return null;

			string type = SceneMediator.GetInstance().destinedSceneId.query.GetValue("type");
			string id = SceneMediator.GetInstance().destinedSceneId.query.GetValue("id");
			MasterModel.EventModel eventData = ModelHelper.FetchEventInfoModel(type, id);
			// On a missing or unavailable event a popup sends the player Home and init stops here,
			// leaving _model null.
			if(eventData == null || !eventData.available())
			{
				DialogStack.instance.PushCommonPopup("エラー", "このイベントは現在開催されていません", ()=>
				{
					SceneMediator.GetInstance().Goto(new SceneId("/Game/Home"), false);
				});
				yield break;
			}

			_model = new SingleEventIndexModel();
			_model.SetParameters(new string[]{type, id});
			// Flush is awaited so the model is filled before any of its fields are read below.
			SingletonBehaviour<LoadingView>.instance.RequestModel(_model);
			yield return StartCoroutine(SingletonBehaviour<LoadingView>.instance.Flush());

			// The label code further down reads event data back through
			// GameInstance.instance.eventModel rather than from _model.
			GameInstance.instance.SetEventModel(_model);
			if(_model.route == null || _model.route.Count == 0)
			{
				DialogStack.instance.PushCommonPopup("エラー", "シナリオデータが存在しません", ()=>
				{
					SceneMediator.GetInstance().Goto(new SceneId("/Game/Home"), false);
				});
				yield break;
			}

			if(!ExpectedCache.instance.Cached("single_event_header"))
			{
				header.SetTexture(eventData.GetLargeBannerName(), eventData.GetGitaiLargeBannerName());
				header.SetExpire(eventData.endDate);

				// The cached header is removed on "/Home" and shown again on the SingleEvent,
				// ChapterMap and EpisodeMap paths.
				ExpectedCache.instance.Add("single_event_header", header.gameObject)
					.AddRemoveTrigger("/Home")
					.AddShowTrigger("/SingleEvent", "/ChapterMap", "/EpisodeMap");

				ruleButton.tappedAction += (obj) =>
				{
					ShowRule();
				};
				// The rule button is moved under the header so it lives in the cached object; that
				// is why a later visit destroys both local copies.
				ruleButton.transform.SetParent(header.transform);

				DOTween.To((float pNewValue) => {header.GetComponent<UIPanel>().alpha = pNewValue;}, 0, 1, 0.25f);
			}
			else
			{
				GameObject.Destroy(header.gameObject);
				GameObject.Destroy(ruleButton.gameObject);
				header = ExpectedCache.instance.Fetch("single_event_header").GetComponent<EventHeaderView>();
			}

			CharacterModel targetCharacter = GameInstance.instance.masterModel.character[_model.targetCharacter];
			// There are three layouts. With no current episode or route, the story button, the
			// items, the next marker and the status are hidden. When the target character is
			// missing or not a target type, the items and the work button are hidden but the
			// labels are filled. Otherwise the item stock is built as well.
			if(_model.current == null || _model.route == null || _model.route.Count == 0)
			{
				storyButton.gameObject.SetActive(false);
				nextReadable.SetActive(false);
				(itemSrc.transform.parent.gameObject).SetActive(false);
				status.gameObject.SetActive(false);
			}
			else if(targetCharacter == null || !targetCharacter.isTargetType)
			{
				itemSrc.SetActive(false);
				workButton.gameObject.SetActive(false);
				currentTargetLabel.text = GameInstance.instance.eventModel(type, int.Parse(id)).current.episodeMaster().charaMaster().FullNameEn();
				currentChapterLabel.text = GameInstance.instance.eventModel(type, int.Parse(id)).current.chapterMaster().IndexText(GameInstance.instance.eventModel(type, int.Parse(id)).current.episodeMaster());
				currentEpisodeLabel.text = GameInstance.instance.eventModel(type, int.Parse(id)).current.episodeMaster().IndexText();
			}
			else
			{
				GameObject assetAtlas = GameInstance.instance.assetPool.Fetch("eventatlas").asset as GameObject;
				Dictionary<string, ReleaseItemStockStatus> stockStatus;
				// With a last unlocked next episode, stock comes from that episode's
				// calculateLessStock. Without one, each release item of the target character gets
				// lessCount -1, which shows as "-".
				if(_model.lastUnlockNext != null)
				{
					stockStatus = GameInstance.instance.masterModel
						.eventInfo[_model.eventType]
						.episode[_model.lastUnlockNext.episodeGroup][_model.lastUnlockNext.episodeId.ToString()]
						.calculateLessStock(_model.targetCharacter, _model);
				}
				else
				{
					stockStatus = new Dictionary<string, ReleaseItemStockStatus>();
					foreach(string itemId in _model.character[_model.targetCharacter].releaseItem)
					{
						stockStatus.Add(itemId, new ReleaseItemStockStatus(-1, _model.releaseItem[itemId].num, GameInstance.instance.masterModel.releaseItem[itemId]));
					}
				}
				// Each clone is shifted 50 units right of the template: the third icon sits at
				// +100.
				int x = 0;
				foreach(string itemId in stockStatus.Keys)
				{
					GameObject item = GameObject.Instantiate(itemSrc) as GameObject;
					item.transform.ResetTo(itemSrc.transform.parent);
					item.transform.localPosition = itemSrc.transform.localPosition;
					item.transform.localPosition += Vector3.right * x;
					x += 50;
					UISprite image = item.GetComponent<UISprite>();
					if(image != null && assetAtlas != null)
					{
						image.atlas = assetAtlas.GetComponent<UIAtlas>();
						image.spriteName = stockStatus[itemId].GetSpriteName();
					}

					if(stockStatus[itemId].lessCount < 0)
					{
						item.GetComponentInChildren<UILabel>().text = "-";
					}
					else
					{
						item.GetComponentInChildren<UILabel>().text = stockStatus[itemId].lessCount.ToString();
					}
				}
				// The template is hidden only after all clones are made from it.
				itemSrc.SetActive(false);

				// The marker shows unless some item still has a positive lessCount; with no last
				// unlocked episode it always shows.
				bool canReadNext = true;
				if(_model.lastUnlockNext != null)
				{
					foreach(string key in stockStatus.Keys)
					{
						if(0 < stockStatus[key].lessCount)
						{
							canReadNext = false;
						}
					}
				}
				nextReadable.SetActive(canReadNext);

				currentTargetLabel.text = GameInstance.instance.eventModel(type, int.Parse(id)).current.episodeMaster().charaMaster().FullNameEn();
				currentChapterLabel.text = GameInstance.instance.eventModel(type, int.Parse(id)).current.chapterMaster().IndexText(GameInstance.instance.eventModel(type, int.Parse(id)).current.episodeMaster());
				currentEpisodeLabel.text = GameInstance.instance.eventModel(type, int.Parse(id)).current.episodeMaster().IndexText();
			}
			ContentFade.FadeIn(null);
			while(!ContentFade.FadeCompleted()) yield return null;

			// The two buttons pop in with OutBack, the work button starting 0.1 s after the story
			// button.
			TaskSequencer ts = new TaskSequencer();
			ts.Append(()=>{storyButton.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack);});
			ts.Append(new DelayObserver(0.1f));
			ts.Append(()=>{workButton.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack);});
			ts.Run();
			// A missing "goodEnd" or "trueEnd" key hides that icon, and a false value appends
			// "_off" to its sprite; "complete" is indexed directly, so the dictionary must contain
			// it.
			if(_model.route.ContainsKey(_model.targetCharacter) && _model.route[_model.targetCharacter].endingStatus != null)
			{
				DOTween.To((float pNewValue) => {status.alpha = pNewValue;}, 0, 1, 0.25f);

				Dictionary<string, bool> endingStatus = _model.route[_model.targetCharacter].endingStatus;
				Transform icon = status.transform.FindChild("icon");
				if(!endingStatus.ContainsKey("goodEnd"))
				{
					icon.transform.FindChild("goodEnd").gameObject.SetActive(false);
				}
				else if(!endingStatus["goodEnd"])
				{
					icon.transform.FindChild("goodEnd").GetComponent<UISprite>().spriteName += "_off";
				}
				if(!endingStatus.ContainsKey("trueEnd"))
				{
					icon.transform.FindChild("trueEnd").gameObject.SetActive(false);
				}
				else if(!endingStatus["trueEnd"])
				{
					icon.transform.FindChild("trueEnd").GetComponent<UISprite>().spriteName += "_off";
				}
				if(!endingStatus["complete"])
				{
					icon.transform.FindChild("complete").GetComponent<UISprite>().spriteName += "_off";
				}
			}
			else
			{
				status.gameObject.SetActive(false);
			}
			// On the first visit to this event this shows the rule slideshow.
			UpdateView();
		}

		public override IEnumerator OnGoto()
		{
			// Going to a path containing Event, Chapter or Home plays the reverse button
			// animation, fades out the status and waits 0.5 s, leaving the header up. Any other
			// destination fades the whole content and hides the header.
			if (SceneMediator.GetInstance().destinedSceneId.path.Contains("Event")
			    || SceneMediator.GetInstance().destinedSceneId.path.Contains("Chapter")
			    || SceneMediator.GetInstance().destinedSceneId.path.Contains("Home"))
			{
				TaskSequencer ts = new TaskSequencer();
				ts.Append(()=>{storyButton.transform.DOScale(Vector3.zero, 0.25f).SetEase(Ease.InBack);});
				ts.Append(new DelayObserver(0.1f));
				ts.Append(()=>{workButton.transform.DOScale(Vector3.zero, 0.25f).SetEase(Ease.InBack);});
				ts.Run();

				DOTween.To((float pNewValue) => {status.alpha = pNewValue;}, 1, 0, 0.25f);

				yield return new WaitForSeconds(0.50f);
			}
			else
			{
				ContentFade.FadeOut(null);
				while(!ContentFade.FadeCompleted()) yield return null;
				header.gameObject.SetActive(false);

				yield return null;
			}
		}

		public override IEnumerator OnUnLoad()
		{
			yield break;
		}

		public void OnGitai(bool gitai)
		{
			UpdateView();
		}

		public void UpdateView()
		{
			// The key joins the event tutorial type with the event id, so each event's rules pop
			// up only once.
			string key = UserDataManager.TutorialType.Event.ToString() + _model.eventId;
			if(!UserDataManager.instance.IsComplete(key))
			{
				UserDataManager.instance.SetComplete(key, true);
				ShowRule();
			}
		}

		private void ShowRule()
		{
			MasterModel.EventModel  eventData = ModelHelper.FetchEventInfoModel(_model.eventType, _model.eventId);
			if(eventData != null)
			{
				// Shows the rule images as a slideshow with a span of 570; confirming pops the
				// dialog. Nothing opens if the event info lookup returns null.
				SlideShowDialogContent content = DialogStack.instance.Push(DialogContentType.SlideShow).content as SlideShowDialogContent;
				content.span = 570;
				content.AsyncSetImages(eventData.GetRuleImageNames());
				content.dialog.OnConfirmPop();
			}
		}

		public void GotoChapter()
		{
			// ChapterMap is built as a sibling of the current scene, and the event id and type
			// travel in a MapInitializer attached as the query's extra object.
			SceneId nextScene = new SceneId(SceneMediator.GetInstance().currentSceneId.Parent.path+"/ChapterMap");
			MapInitializer nextSceneInitializer = new MapInitializer();
			nextSceneInitializer.eventId = int.Parse(_model.eventId);
			nextSceneInitializer.eventType = _model.eventType;
			nextScene.query.SetExtraObject(nextSceneInitializer);

			SceneMediator.GetInstance().Goto(nextScene);
		}

		public void GotoWork()
		{
			// WorkTop receives eventId and eventType in the query string and the loaded model
			// itself as the extra object.
			string querry = "eventId="+_model.eventId+"&eventType="+_model.eventType;
			SceneId nextScene = new SceneId(SceneMediator.GetInstance().currentSceneId.Parent.path+"/WorkTop", querry);
			nextScene.query.SetExtraObject(_model);

			SceneMediator.GetInstance().Goto(nextScene);
		}
	}
}
