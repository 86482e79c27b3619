/*
 * Draws one episode node on the episode map and sends taps on it to a start or unlock dialog,
 * depending on the node's accessibility. Awake looks up the child sprites, and Init must run after
 * it: Init picks the home or event model, wires tappedAction and styles the node through SetIcon,
 * SetAccesibility and SetAsBrave. The confirm handlers check tickets, items and diamonds, then
 * hand off to the map scene's StartStory or UnlockStory. UnlockTransition and BraveTransition
 * animate the node while UI input is off. EpisodeRouteView calls PrepareReleaseTransition and then
 * ReleaseTransition to replay a node moving from the disabled look to its parsed accessibility.
 */
using UnityEngine;
using System.Collections;
using Game.Manager;
using Game.Model;
using Game.Bacon.View;
using SceneSuite;
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI.Dialog;
using Game.Bacon.Sound;
using DG.Tweening;

namespace Game.Bacon.Map
{

	public class EpisodeNodeView : NodeView
	{
		private UISprite braveSpr1;
		private UISprite braveSpr2;
		private UISprite iconSpr;
		private UISprite bgSpr;
		private PathView path;
		private UISprite lockSpr;
		private UISprite surgeSpr;

		private HomeIndexModel _home;
		private RouteNodeModel _routeModel;
		public EpisodeNodeModel episodeModel;
		private EpisodeMapView _scene;

		[SerializeField]
		private UISprite _releaseSpr;
		public int id;
		public string code;

		protected override void Awake()
		{
			base.Awake();
			// Each lookup assumes the prefab has the children "brave/square1", "brave/square2",
			// "icon", "bg", "lock" and "surge"; if FindChild returns null, the chained call
			// throws.
			braveSpr1 = transform.FindChild("brave").FindChild("square1").GetComponent<UISprite>();
			braveSpr2 = transform.FindChild("brave").FindChild("square2").GetComponent<UISprite>();
			iconSpr = transform.FindChild("icon").GetComponent<UISprite>();
			bgSpr = transform.FindChild("bg").GetComponent<UISprite>();
			lockSpr = transform.FindChild("lock").GetComponent<UISprite>();
			surgeSpr = transform.FindChild("surge").GetComponent<UISprite>();
			path = GetComponent<PathView>();
			// The brave squares stay hidden until SetAsBrave shows them, so ordinary nodes only
			// show bg.
			braveSpr1.gameObject.SetActive(false);
			braveSpr2.gameObject.SetActive(false);
		}

		public void Init(EpisodeMapView scene, RouteNodeModel route, EpisodeNodeModel episode)
		{
			_scene = scene;
			_routeModel = route;
			episodeModel = episode;
			_home = GameInstance.instance.homeModel;
			// Event episodes use the event's model instead of the home model, so the
			// target-character checks and the WorkTop jump read event state; eventId must parse as
			// an int or Init throws.
			if(!string.IsNullOrEmpty(episodeModel.eventType)){
				_home = GameInstance.instance.eventModel(episodeModel.eventType, int.Parse(episodeModel.eventId));
			}
			id = int.Parse(episode.episodeId);
			// The accessibility string must match an Accessibility member name or Enum.Parse
			// throws; members not listed here attach no tap handler.
			switch ((Accessibility)System.Enum.Parse(typeof(Accessibility), episode.accessibility)) {
			case Accessibility.CLEARED:
			case Accessibility.PLAYABLE_NEXT:
				// Handlers are added with +=, so running Init twice on one node would attach the
				// same handler twice.
				this.tappedAction += this.ShowStartDialog;
				break;
			case Accessibility.LOCKED_NEXT:
			case Accessibility.DISABLE:
				this.tappedAction += this.ShowUnlockDialog;
				break;
			}

			this.SetIcon(episode.master().iconType);
			this.SetAccesibility((Accessibility)System.Enum.Parse(typeof(Accessibility), episode.accessibility));
			if ("brave" == episode.master().episodeType)
			{
				this.SetAsBrave();
			}
		}

		private void ShowUnlockDialog(Object obj)
		{
			// A non-prologue episode whose route character is not the current target first offers
			// a target change instead of the unlock dialog.
			if (!episodeModel.master().charaMaster().isPrologue && _routeModel.charaId != _home.targetCharacter)
			{
				this.ChangeTargetDialog();
				return;
			}

			var dialog = DialogStack.instance.Push(DialogContentType.StoryUnlock).OnConfirmPop().OnCancelPop();
			dialog.SetTitle(episodeModel.master().title());
			((StoryUnlockDialogContent)dialog.content).Init(episodeModel, this.UnlockConfirmHandler);
		}

		/// <summary>
		/// index comes from StoryUnlockDialogContent and selects the unlock option. The item check
		/// runs first and the diamond check second; only when both pass does the scene unlock the
		/// story and then play UnlockTransition.
		/// </summary>
		private void UnlockConfirmHandler(int index)
		{
			if (!_scene.EnoughItem(episodeModel, index))
			{
				DialogContent dialogContent = DialogStack.instance.Push("ItemShort").OnConfirmPop().OnCancelPop().OnConfirmEvent(() =>
					{
						var sceneId = new SceneId("/Game/WorkTop");
						// For event episodes the WorkTop scene gets a query with eventId and
						// eventType, plus the event model as an extra object.
						if(!string.IsNullOrEmpty(episodeModel.eventType)){
							string param = "eventId="+episodeModel.eventId + "&eventType=" + episodeModel.eventType;
							sceneId = new SceneId("/Game/WorkTop", param);
							sceneId.query.SetExtraObject(_home);
						}
						SceneMediator.GetInstance().Goto(sceneId, false);
					}).content;
				((LessUnlockItemDialogContent)dialogContent).Init(episodeModel);
				return;
			}

			// The result is the shortfall. Any positive value, for example 30, shows the shortage
			// dialog with 30 and the current diamond count.
			int left = _scene.EnoughDiamond(episodeModel, index);
			if (0 < left)
			{
				DialogStack.instance.Push(DialogContentType.AddDiamondShort).OnConfirmPop().OnCancelPop()
					.OnConfirmEvent(() => HeaderView.instance.OnDiamondSelected(null))
						.content.ReplaceMessage(new string[] { left.ToString(), (UserDataManager.instance.userModel.diamond).ToString() });
				return;
			}

			_scene.UnlockStory(episodeModel, index, () => { StartCoroutine(this.UnlockTransition()); });
		}

		private void ShowStartDialog(Object obj)
		{
			if (!episodeModel.master().charaMaster().isPrologue && _routeModel.charaId != _home.targetCharacter)
			{
				this.ChangeTargetDialog();
				return;
			}

			// For a mini episode, serial 3 produces a message starting "Q3. ", followed by the
			// mini-episode title looked up by character id and serial.
			if (episodeModel.master().mini != null)
			{
				var dialog = DialogStack.instance.Push("MiniStoryStart").OnConfirmPop().OnCancelPop();
				string charaId = episodeModel.master().mini.charaId;
				string episode = episodeModel.master().mini.serialNo.ToString();
				dialog.SetTitle(episodeModel.master().title());
				dialog.content.ReplaceMessage(new string[]{ "Q" +episode + ". " + GameInstance.instance.masterModel.miniEpisode[charaId].episode[episode].title });
				dialog.OnConfirmEvent(this.StartConfirmHandler);
			}
			else
			{
				var dialog = DialogStack.instance.Push(DialogContentType.StoryStart).OnConfirmPop().OnCancelPop();
				dialog.SetTitle(episodeModel.master().title());
				int ticket = episodeModel.needTicket;
				string use = string.Empty;
				// The ticket prefix is added only when the episode costs at least one ticket.
				if (0 < ticket)
				{
					use = "チケット" + ticket + "を消費して";
				}
				dialog.SetMessage(use + "ストーリーを開始しますか？");
				dialog.OnConfirmEvent(this.StartConfirmHandler);
			}
		}

		private void StartConfirmHandler()
		{
			// The ticket check happens at confirm time, not when the dialog opens; on a shortage,
			// the confirm button buys one ticket through the header.
			if (UserDataManager.instance.userModel.currentTicket < episodeModel.needTicket)
			{
				DialogStack.instance.Push(DialogContentType.AddTicketShort).OnConfirmPop().OnCancelPop()
					.OnConfirmEvent(() => HeaderView.instance.OnTicketConfirm(1))
						.content.ReplaceMessage(new string[] { Constants.ticketAddCost.ToString(), Constants.diamondPerTicket.ToString(), (UserDataManager.instance.userModel.diamond).ToString() });
				return;
			}

			// Brave episodes play BraveTransition first and start the story from its completion
			// callback.
			if ("brave" == episodeModel.master().episodeType)
			{
				StartCoroutine(this.BraveTransition(() => { _scene.StartStory(_routeModel, episodeModel); }));
			}
			else
			{
				_scene.StartStory(_routeModel, episodeModel);
			}
		}

		public void ChangeTargetDialog()
		{
			string name = _routeModel.characterMaster().FullNameJp();
			DialogStack.instance.Push("TargetChange").OnConfirmPop().OnCancelPop()
				.OnConfirmEvent(() => StartCoroutine(this.ChangeTargetProcess(_routeModel.characterMaster()))).content.ReplaceMessage(new string[] { name });
		}

		/// <summary>
		/// UI input is off while the character-select model builds. The target changes only if the
		/// player confirms the second dialog, which also clears reading.
		/// </summary>
		private IEnumerator ChangeTargetProcess(MasterModel.CharacterModel chara_master)
		{
			UICameraSet.EnableUI(false);
			CharacterSelectModel model = _home.CreateCharacterSelectModel();
			model.charaId = int.Parse(chara_master.charaId);
			yield return StartCoroutine(model.Build());

			DialogStack.instance.Push("TargetConfirm").OnConfirmPop().OnCancelPop()
				.OnConfirmEvent(() => { _home.targetCharacter = chara_master.charaId; _home.reading = false; }).content.ReplaceMessage(new string[] { chara_master.FullNameJp() });
			// Input comes back as soon as the dialog is pushed, not when it closes.
			UICameraSet.EnableUI(true);
		}

		public void SetIcon(string icon)
		{
			// The sprite name is "map_" plus the icon type, so "x" becomes "map_x";
			// MakePixelPerfect then sizes the sprite to its native size.
			iconSpr.spriteName = "map_" + icon;
			iconSpr.MakePixelPerfect();
		}

		public void SetAsBrave()
		{
			bgSpr.gameObject.SetActive(false);
			braveSpr1.gameObject.SetActive(true);
			braveSpr2.gameObject.SetActive(true);
		}

		/// <summary>
		/// The lock grows to 3x in 0.5s, then squashes to zero width and 5x height while its alpha
		/// fades from 1 to 0 over another 0.5s. Only after both steps is the node marked unlocked
		/// and its tap handler swapped.
		/// </summary>
		public IEnumerator UnlockTransition()
		{
			UICameraSet.EnableUI(false);
			Engine.Common.Singleton<Engine.Sound.AudioManagerHolder>.instance.audioManager.PlaySE(SE.EPISODE_UNLOCK.alias());
			lockSpr.transform.DOScale(3, 0.5f);
			yield return new WaitForSeconds(0.5f);
			lockSpr.transform.DOScaleX(0, 0.5f);
			lockSpr.transform.DOScaleY(5, 0.5f);
			DOTween.To((pNewValue) => { lockSpr.color = new Color(1, 1, 1, pNewValue); }, 1, 0, 0.5f);
			yield return new WaitForSeconds(0.5f);
			// Only the local status changes here; episodeModel.accessibility keeps its old string.
			episodeModel.status = "unlock";
			this.SetAccesibility(Accessibility.PLAYABLE_NEXT);
			// Removing the unlock handler before adding the start handler leaves a single handler
			// per tap.
			this.tappedAction -= this.ShowUnlockDialog;
			this.tappedAction += this.ShowStartDialog;
			UICameraSet.EnableUI(true);
		}

		public IEnumerator BraveTransition(System.Action oncomplete)
		{
			UICameraSet.EnableUI(false);
			Engine.Common.Singleton<Engine.Sound.AudioManagerHolder>.instance.audioManager.PlaySE(SE.EPISODE_BRAVE.alias());
			bgSpr.spriteName = "icon_option";
			bgSpr.color = Color.white;
			// Raising the depths keeps bg and the brave squares above neighbouring widgets while
			// they scale 15x.
			bgSpr.depth += 100;
			// The prefab's own rotation and scale tweens are removed so they don't run against the
			// DOTween ones.
			GameObject.Destroy(braveSpr1.GetComponent<TweenRotation>());
			GameObject.Destroy(braveSpr2.GetComponent<TweenRotation>());
			GameObject.Destroy(braveSpr2.GetComponent<TweenScale>());
			bgSpr.transform.DOScale(new Vector3(15, 15, 0), 1f).SetEase(Ease.Linear);
			braveSpr1.transform.DORotate(new Vector3(0, 0, 2000), 2f, RotateMode.LocalAxisAdd).SetEase(Ease.InCubic);
			braveSpr2.transform.DORotate(new Vector3(0, 0, -2000), 2f, RotateMode.LocalAxisAdd).SetEase(Ease.InCubic);
			braveSpr1.transform.DOScale(new Vector3(15, 15, 0), 2f).SetEase(Ease.InCubic);
			braveSpr2.transform.DOScale(new Vector3(15, 15, 0), 2f).SetEase(Ease.InCubic);
			HeaderView.instance.Hide();
			FooterView.instance.Hide();
			braveSpr1.depth +=  1000;
			braveSpr2.depth +=  1000;
			// White-out starts 0.5s in and lasts 1s. The further 1.5s wait brings the total to 2s,
			// the length of the spin, before oncomplete runs.
			yield return new WaitForSeconds(0.5f);
			ContentFade.WhiteOut(null, 1f);
			yield return new WaitForSeconds(1.5f);
			// Input returns before the story starts; the header and footer stay hidden.
			UICameraSet.EnableUI(true);
			oncomplete();
		}

		/// <summary>
		/// Puts the node in the disabled look so ReleaseTransition can animate from it to the real
		/// state.
		/// </summary>
		public void PrepareReleaseTransition()
		{
			// クリアしてない状態にする
			this.SetAccesibility(Accessibility.DISABLE);

			// アイコンを戻す
			if ("brave" == episodeModel.master().episodeType)
			{
				this.SetAsBrave();
			}
		}

		/// <summary>
		/// The release sprite scales from 3 to 1 and fades in over 0.5s. At that midpoint the node
		/// switches to its parsed accessibility, then the sprite fades out over 0.5s and is left
		/// active at alpha 0.
		/// </summary>
		public IEnumerator ReleaseTransition()
		{
			_releaseSpr.gameObject.SetActive(true);
			DOTween.To((pNewValue) => { _releaseSpr.transform.localScale = pNewValue * Vector3.one; }, 3, 1, 0.5f);
			DOTween.To((pNewValue) => { _releaseSpr.alpha = pNewValue; }, 0, 1, 0.5f);
			yield return new WaitForSeconds(0.5f);
			this.SetAccesibility((Accessibility)System.Enum.Parse(typeof(Accessibility), this.episodeModel.accessibility));
			DOTween.To((pNewValue) => { _releaseSpr.alpha = pNewValue; }, 1, 0, 0.5f);
			yield return new WaitForSeconds(0.5f);
		}

		/// <summary>
		/// Each state sets the bg sprite by whether the episode has choices, then sets colours,
		/// lock visibility and path colour. The null check guards only the choice test; DISABLE
		/// reads episodeModel directly, so it needs Init first.
		/// </summary>
		public void SetAccesibility(Accessibility flag)
		{
			switch ((Accessibility)flag)
			{
			case Accessibility.CLEARED:
				if (episodeModel != null && 0 < episodeModel.master().choiceNum)
				{
					bgSpr.spriteName = "episode_map_circle_read";
				}
				else
				{
					bgSpr.spriteName = "map_episode";
				}
				bgSpr.color = EpisodeMapView.openedColor;
				// Only the lock sprite's enabled flag toggles; its GameObject stays active.
				lockSpr.enabled = false;
				iconSpr.color = Color.white;
				path.color = EpisodeMapView.openedColor;
				braveSpr1.color = EpisodeMapView.openedColor;
				braveSpr2.color = EpisodeMapView.openedColor;
				// Surge is hidden for CLEARED and DISABLE; the other two states only recolour it
				// and never reactivate it.
				surgeSpr.gameObject.SetActive(false);
				break;
			case Accessibility.PLAYABLE_NEXT:
				if (episodeModel != null && 0 < episodeModel.master().choiceNum)
				{
					bgSpr.spriteName = "episode_map_circle_read";
				}
				else
				{
					bgSpr.spriteName = "map_episode";
				}
				bgSpr.color = EpisodeMapView.nextColor;
				lockSpr.enabled = false;
				iconSpr.color = Color.white;
				// A playable next node keeps its path in the disabled colour; only cleared nodes
				// draw their path in the opened colour.
				path.color = EpisodeMapView.disabledColor;
				braveSpr1.color = EpisodeMapView.nextColor;
				braveSpr2.color = EpisodeMapView.nextColor;
				surgeSpr.color = EpisodeMapView.nextColor;
				break;
			case Accessibility.LOCKED_NEXT:
				if (episodeModel != null && 0 < episodeModel.master().choiceNum)
				{
					bgSpr.spriteName = "episode_map_circle_unread";
				}
				else
				{
					bgSpr.spriteName = "map_episode_ring";
				}
				bgSpr.color = EpisodeMapView.nextColor;
				lockSpr.enabled = true;
				iconSpr.color = EpisodeMapView.nextColor;
				path.color = EpisodeMapView.disabledColor;
				braveSpr1.color = EpisodeMapView.nextColor;
				braveSpr2.color = EpisodeMapView.nextColor;
				surgeSpr.color = EpisodeMapView.nextColor;
				break;
			case Accessibility.DISABLE:
				if (episodeModel != null && 0 < episodeModel.master().choiceNum)
				{
					bgSpr.spriteName = "episode_map_circle_unread";
				}
				else
				{
					bgSpr.spriteName = "map_episode_ring";
				}
				bgSpr.color = EpisodeMapView.disabledColor;
				// A disabled node shows the lock only when its master lists at least one unlock
				// condition.
				lockSpr.enabled = (0 < episodeModel.master().unlockConditions.Count) ? true : false;
				iconSpr.color = EpisodeMapView.disabledColor;
				path.color = EpisodeMapView.disabledColor;
				braveSpr1.color = EpisodeMapView.disabledColor;
				braveSpr2.color = EpisodeMapView.disabledColor;
				surgeSpr.gameObject.SetActive(false);
				break;
			}
		}
	}
}
