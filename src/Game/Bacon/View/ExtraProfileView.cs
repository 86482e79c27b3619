/*
 * Shows one character's profile page inside the extra screens. The character map handed in through
 * the scene query feeds a selector, and each selection refills the names, personal-data labels,
 * description, voice button, stand image, caption and, for type 3 characters, three progress
 * gauges. The scene lifecycle runs OnLoad (read the model, build the selector), OnInit (footer and
 * listener setup), OnGoto (fade when leaving) and OnUnLoad (release the sound and the fetched
 * assets). Assets fetched for captions and voice lines are recorded in _assetNameList so that
 * OnUnLoad can unload them. A gitai switch while this page is open sends the user back to the
 * parent scene and shows a notice there.
 */
using System.Collections.Generic;
using System;
using System.Linq;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using Engine.Common;
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI;
using Engine.Platform.Unity.NGUI.Dialog;
using Engine.Sound;
using Game.Model;
using SceneSuite;

namespace Game.Bacon.View{
	public class ExtraProfileView : SceneObject{
#pragma warning disable 649
		[SerializeField]UISprite _bg;
		[SerializeField]InteractionView _profileInteraction;
		[SerializeField]UILabel _nameEn;
		[SerializeField]UILabel _nameJp;
		[SerializeField]UILabel _birth;
		[SerializeField]UILabel _age;
		[SerializeField]UILabel _blood;
		[SerializeField]UILabel _height;
		[SerializeField]UILabel _description;
		[SerializeField]InteractionView _cvContainer;
		[SerializeField]UILabel _cv;
		[SerializeField]Transform _standContainer;
		[SerializeField]Transform _captionContainer;
		[SerializeField]Transform _achievementContainer;
		[SerializeField]UILabel _love;
		[SerializeField]UILabel _story;
		[SerializeField]UILabel _miniEpisode;
		[SerializeField]UISprite _loveGauge;
		[SerializeField]UISprite _storyGauge;
		[SerializeField]UISprite _miniEpisodeGauge;
		[SerializeField]Game.Bacon.Extra.ProfileCharacterSelectView _select;
#pragma warning restore 649
		Dictionary<string, Game.Model.ExtraIndexModel.CharacterProfileModel> _model;
		GameObject _stand;
		GameObject _caption;
		Tweener _loveTween;
		Tweener _storyTween;
		Tweener _miniEpisodeTween;
		string _currentCharaId;
		List<string> _assetNameList;
		/// <summary>
		/// Voice asset paths of the selected character. The list is replaced only when that
		/// character has a cv, and the cv tap handler reads it.
		/// </summary>
		List<string> _currentVoiceAssetNameList;

		void Start(){}
		void OnDestroy(){
			// Removes the handler added in OnInit so the user data manager no longer calls into a
			// destroyed view.
			Game.Manager.UserDataManager.instance.gitaiListener -= OnGitai;
		}
		public override System.Collections.IEnumerator OnPreLoad(){
			yield break;
		}
		public override System.Collections.IEnumerator OnLoad(){
			_model = SceneMediator.GetInstance().destinedSceneId.query.extraObject as Dictionary<string, Game.Model.ExtraIndexModel.CharacterProfileModel>;
			_assetNameList = new List<string>();
			_currentVoiceAssetNameList = new List<string>();
			_cvContainer.tappedAction += _cvContainer_tappedAction;
			_profileInteraction.beginDragAction += _profileInteraction_beginDragAction;
			// Without a model nothing can be shown, so the page shows an error popup, and closing
			// it returns to the parent scene.
			if(null == _model){
				Singleton<DialogStack>.instance.PushCommonPopup("エラー", "キャラクターデータがありません", () => {
					SceneMediator.GetInstance().Goto(sceneId.Parent);
				});
				yield break;
			}
			// Only characters whose master type is above zero get a selector entry. Both loops
			// walk the same dictionary with the same test, so icons[i] is the icon for keys[i].
			List<string> icons = new List<string>();
			foreach(var key in _model.Keys){
				if(0 < _model[key].characterMaster().type){
					icons.Add(_model[key].characterMaster().ProfileIconAssetName());
				}
			}
			List<string> keys = new List<string>();
			foreach(var key in _model.Keys){
				if(0 < _model[key].characterMaster().type){
					keys.Add(key);
				}
			}
			_select.Init(icons, keys, OnCharacterSelect);
			yield break;
		}
		public override System.Collections.IEnumerator OnInit(){
			FooterView.instance.ShowHome();
			FooterView.instance.SetPrevious("/Game/Extra");

			Game.Manager.UserDataManager.instance.gitaiListener += OnGitai;
			yield break;
		}
		public override System.Collections.IEnumerator OnGoto(){
			// 画面遷移
			if(scenePath.Contains(SceneMediator.GetInstance().destinedSceneId.path)){
			}
			else {
				// Reached only when this page's path does not contain the destination path. Moving
				// up to an ancestor path such as /Game/Extra skips the fade, and any other move
				// fades out and waits for the fade to finish.
				ContentFade.FadeOut();
				while(false == ContentFade.FadeCompleted()) {
					yield return null;
				}
			}
			yield break;
		}
		public override System.Collections.IEnumerator OnUnLoad(){
			Singleton<AudioManagerHolder>.instance.audioManager.UnloadSE("profile_se");
			foreach(var path in _assetNameList){
				Singleton<GameInstance>.instance.assetPool.Unload(path);
			}
			yield break;
		}
		void OnGitai(bool obj){
			if(obj){
				// GitaiNotify is queued to run when the scene change completes, so the notice
				// appears on the parent scene. It removes itself, so it fires only once.
				SceneMediator.GetInstance().onProcessComplete.Add(GitaiNotify);
				SceneMediator.GetInstance().Goto(sceneId.Parent);
			}
		}

		void GitaiNotify(){
			Singleton<DialogStack>.instance.PushCommonPopup(string.Empty, "擬態中はエクストラを表示できません。", (System.Action)null);
			SceneMediator.GetInstance().onProcessComplete.Remove(GitaiNotify);
		}

		void _profileInteraction_beginDragAction(Vector2 obj)
		{
			// A drag to the left (negative x) selects the next character and a drag to the right
			// selects the previous one; an x of zero does nothing.
			if(obj.x < 0)
			{
				_select.Next();
			}
			else if(0 < obj.x)
			{
				_select.Prev();
			}
		}

		public void OnCharacterSelect(string key){
			// The old stand and caption play their exit animations and destroy themselves while
			// the new ones come in. The fields are cleared first so that later code sees only the
			// new objects.
			if(null != _stand){
				AutoDestroyStand(_stand)();
				_stand = null;
			}
			if(null != _caption){
				AutoDestroyCaption(_caption)();
				_caption = null;
			}
			var chara = _model[key].characterMaster();
			_nameEn.text = chara.FullNameEn();
			_nameJp.text = chara.FullNameJp();
			// birthDay is split on '-', and parts 1 and 2 are read as month and day. int.Parse
			// drops leading zeros, so parts "04" and "05" show 4月5日. A missing value, or one
			// containing '?', shows ？ instead, as do the fields below.
			if(!string.IsNullOrEmpty(chara.personality.birthDay) && chara.personality.birthDay.Contains("-") && !chara.personality.birthDay.Contains("?")){
				_birth.text = int.Parse(chara.personality.birthDay.Split('-')[1])+"月"+int.Parse(chara.personality.birthDay.Split('-')[2])+"日";
			} else {
				_birth.text = "？";
			}
			if(!string.IsNullOrEmpty(chara.personality.age) && !chara.personality.age.Contains("?")){
				_age.text = chara.personality.age+"歳";
			} else {
				_age.text = "？";
			}
			if(!string.IsNullOrEmpty(chara.personality.bloodType) && !chara.personality.bloodType.Contains("?")){
				_blood.text = chara.personality.bloodType+"型";
			} else {
				_blood.text = "？";
			}
			if(!string.IsNullOrEmpty(chara.personality.height) && !chara.personality.height.Contains("?")){
				_height.text = chara.personality.height+"cm";
			} else {
				_height.text = "？";
			}
			_description.GetComponent<RandomTyping>().Set(chara.personality.explain);
			
			// The key is parsed as an index into the label colour list. Dividing the colour by 2
			// halves every channel, and alpha is then overridden to 0.25.
			_bg.color = Constants.characterLabelColorList[int.Parse(key)]/2f;
			_bg.alpha = .25f;
			if(string.Empty != chara.personality.cv){
				_cvContainer.gameObject.SetActive(true);
				_cv.text = chara.personality.cv;
				// cvSerif is a comma-separated list of voice asset paths, and the tap handler
				// picks one of them at random.
				_currentVoiceAssetNameList = new List<string>(chara.personality.cvSerif.Split(','));
			}
			else{
				_cvContainer.gameObject.SetActive(false);
			}

			// 立ち絵
			if(string.Empty != chara.StandAssetName()){
				// The stand is fetched synchronously and fades in while the previous stand fades
				// out.
				StandShowTransition(Singleton<GameInstance>.instance.assetPool.Fetch(chara.StandAssetName()).asset as GameObject);
			}

			// キャプション
			if(string.Empty != chara.ProfileCaptionAssetName()){
				// The caption arrives through a callback, and by then another selection or the
				// scene teardown may already have happened. So any caption still present is
				// dismissed first, and a destroyed container stops the callback.
				Singleton<GameInstance>.instance.assetPool.Fetch(chara.ProfileCaptionAssetName(), (IAsset asset) => {
					if(null != _caption){
						AutoDestroyCaption(_caption)();
					}
					if(null == _captionContainer){
						return;
					}
					_caption = GameObject.Instantiate(asset.asset as GameObject);
					_caption.transform.ResetTo(_captionContainer);
					_caption.GetComponentInChildren<Animator>().Play("caption_show", 0, 0);
					_assetNameList.Add(asset.path);
				});
			}

			if(3 == chara.type){
				_achievementContainer.gameObject.SetActive(true);
				_loveGauge.color = Constants.characterLabelColorList[int.Parse(key)];
				_storyGauge.color = Constants.characterLabelColorList[int.Parse(key)];
				_miniEpisodeGauge.color = Constants.characterLabelColorList[int.Parse(key)];

				// Running tweens are killed so that quickly switching characters cannot leave two
				// tweens writing the same labels and gauges.
				if(null != _loveTween){
					_loveTween.Kill();
				}
				if(null != _storyTween){
					_storyTween.Kill();
				}
				if(null != _miniEpisodeTween){
					_miniEpisodeTween.Kill();
				}
				// Each value counts from 0 to its target over 0.25 s. The label shows the whole
				// part, and the gauge's x scale is value/100, so a target of 60 ends at 60％ with
				// an x scale of 0.6.
				_loveTween = DOTween.To((newValue) => {
					_love.text = ((int)newValue) +"％";
					_loveGauge.transform.localScale = new Vector3(newValue/100, 1f, 1f);
				}, 0, _model[key].targetInfo.love, .25f).SetEase(Ease.OutQuad);
				_storyTween = DOTween.To((newValue) => {
					_story.text = ((int)newValue) +"％";
					_storyGauge.transform.localScale = new Vector3(newValue/100, 1f, 1f);
				}, 0, _model[key].targetInfo.story, .25f).SetEase(Ease.OutQuad);
				_miniEpisodeTween = DOTween.To((newValue) => {
					_miniEpisode.text = ((int)newValue) +"％";
					_miniEpisodeGauge.transform.localScale = new Vector3(newValue/100, 1f, 1f);
				}, 0, _model[key].targetInfo.miniEpisode, .25f).SetEase(Ease.OutQuad);
			}
			else{
				_achievementContainer.gameObject.SetActive(false);
			}
		}

		void _cvContainer_tappedAction(UnityEngine.Object obj)
		{
			// Range with int bounds excludes the maximum, so index covers each entry of the list.
			var index = UnityEngine.Random.Range(0, _currentVoiceAssetNameList.Count);
			var path = _currentVoiceAssetNameList[index];
			// The clip previously registered under profile_se is unloaded first, so the new clip
			// takes that alias, and it plays once registration completes.
			Singleton<AudioManagerHolder>.instance.audioManager.UnloadSE("profile_se");
			Singleton<GameInstance>.instance.assetPool.Load(path, (IAsset asset) => { 
				_assetNameList.Add(asset.path);
				Singleton<AudioManagerHolder>.instance.audioManager.RegistSE("profile_se", asset.asset, 1f, ()=>{
					Singleton<AudioManagerHolder>.instance.audioManager.PlayJingle("profile_se", 1f, .75f);
				});
			});
		}

		void StandShowTransition(GameObject target){
			_stand = GameObject.Instantiate(target);
			_stand.transform.ResetTo(_standContainer);
			// The copy starts 50 units to the right of its slot and slides back over 0.25 s.
			_stand.transform.localPosition += Vector3.right*50;
			_stand.transform.DOLocalMoveX(_stand.transform.localPosition.x-50, .25f);
			// The copy's textures fade in.
			var tex = new List<UITexture>(_stand.GetComponentsInChildren<UITexture>());
			DOTween.To((newValue) => {
				for(int index=0; index<tex.Count; index++){
					tex[index].alpha = newValue;
				}
			}, 0, 1, .25f);
		}

		System.Action AutoDestroyStand(GameObject target){
			// The textures are gathered when the action is built. The returned action fades them
			// from 1 to 0 and destroys the object when the fade completes.
			var tex = new List<UITexture>(target.GetComponentsInChildren<UITexture>());
			return () => {
				DOTween.To((newValue) => {
					for(int index=0; index<tex.Count; index++){
						tex[index].alpha = newValue;
					}
				}, 1, 0, .25f).OnComplete(()=>{
					UnityEngine.Object.Destroy(target);
				});
			};
		}
		System.Action AutoDestroyCaption(GameObject target){
			return () => {
				// Plays caption_hide and destroys the caption in the callback passed to the
				// observer.
				new Engine.Platform.Unity.AnimatorObserver(target.GetComponentInChildren<Animator>(), "caption_hide", () => {
					UnityEngine.Object.Destroy(target);
				}).Play();
			};
		}
	}
}
