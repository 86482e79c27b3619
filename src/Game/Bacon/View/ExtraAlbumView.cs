/*
 * Shows each character's CG album from a dictionary of per-character album models passed as the
 * scene query's extra object. OnLoad wires the character selector, the main/event tab buttons, the
 * CG roll and the enlarged-CG tap area. A tab tap builds the group dictionary that the roll
 * displays. Tapping a CG fades out, switches to landscape and shows the full image with its title,
 * and tapping the enlarged view reverses this and unloads the texture. Both transitions keep UI
 * input off until the fade-in completes. A true gitai notification sends the user back to the
 * parent scene with a notice.
 */
using System.Collections.Generic;
using Engine.Sound;
using SceneSuite;
using UnityEngine;
using System.Collections;
using Engine.Platform.Unity;
using Engine.Common;
using Engine.Platform.Unity.NGUI;
using Engine.Platform.Unity.Asset;
using Game.Manager;
using Game.Bacon.Sound;
using Game.Bacon.Extra;
using Game.Bacon.Novel;
using Engine.Platform.Unity.NGUI.Dialog;
using System;
using Game.Bacon;
using static Game.Model.ExtraIndexModel;

namespace Game.Bacon.View
{
	public class ExtraAlbumView : SceneObject
	{
		[SerializeField] private HorizontalButtonListView _button;
		[SerializeField] private AlbumRollView _roll;
		[SerializeField] private AlbumCharacterSelectView _character;

		// CG拡大用
		[SerializeField] private UITexture _cgTex;
		[SerializeField] private InteractionView _cgInteraction;
		[SerializeField] private UILabel _cgTitle;

		private Dictionary<string, CharacterAlbumModel> _model;
		private string  _currentCharaId;

		private void Start()
		{
		}

		private void OnDestroy()
		{
			// Removes the listener that OnInit adds, so a destroyed view no longer receives gitai
			// changes.
			UserDataManager.instance.gitaiListener -= OnGitai;
		}

		public override IEnumerator OnPreLoad()
		{
			yield break;
		}

		public override IEnumerator OnLoad()
		{
			_character.onChangeEvent += OnCharacterChanged;
			_button.confirmEvent += OnButtonTapped;
			_roll.confirmEvent += OnCgTapped;
			_cgInteraction.tappedAction += OnCgScreenTapped;

			// 遷移データチェック
			_model = SceneMediator.GetInstance().destinedSceneId.query.extraObject as Dictionary<string, CharacterAlbumModel>;
			// Without album data a popup is shown, and closing it returns to the parent scene; the
			// tab buttons and character selector are left uninitialised.
			if(null == _model){
				DialogStack.instance.PushCommonPopup("エラー", "アルバムデータがありません", 
				() => SceneMediator.GetInstance().Goto(sceneId.Parent));
				yield break;
			}

			_button.Init(200, new List<string>{"本編", "イベント"}, new List<string>{"main", "event"});

			// キャラ選択
			_character.Init(new List<string>(_model.Keys));

			yield break;
		}

		public override IEnumerator OnInit()
		{
			FooterView.instance.ShowHome();
			FooterView.instance.SetPrevious("/Game/Extra", null);
			UserDataManager.instance.gitaiListener += OnGitai;
			yield break;
		}

		public override IEnumerator OnGoto()
		{
			// When this scene's path contains the destination path no fade is done; any other
			// destination waits for the content fade-out before the transition continues.
			if (scenePath.Contains(SceneMediator.GetInstance().destinedSceneId.path))
			{
			}
			else
			{
				// コンテンツフェードアウトまち
				ContentFade.FadeOut(null, 0.25f);
				while (!ContentFade.FadeCompleted())
				{
					yield return null;
				}
			}

			yield break;
		}

		public override IEnumerator OnUnLoad()
		{
			yield break;
		}

		private void OnGitai(bool obj)
		{
			if(obj)
			{
				UIResolution.instance.SetPortrait();
				FooterView.instance.NormalMode();
				// The popup is deferred to onProcessComplete so it appears after the parent scene
				// has loaded; GitaiNotify then removes itself so it fires once.
				SceneMediator.GetInstance().onProcessComplete.Add(GitaiNotify);
				SceneMediator.GetInstance().Goto(sceneId.Parent);
			}
		}

		private void GitaiNotify()
		{
			DialogStack.instance.PushCommonPopup(string.Empty, "擬態中はエクストラを表示できません。", null);
			SceneMediator.GetInstance().onProcessComplete.Remove(GitaiNotify);
		}

		private void OnCharacterChanged(string chara_id)
		{
			_currentCharaId = chara_id;
			_button.Tap("main");
		}

		private void OnButtonTapped(string key)
		{
			var dict = new Dictionary<string, AlbumGroupModel>();

			// SE
			AudioManagerHolder.instance.audioManager.PlaySE(global::Game.Bacon.Sound.SE.OK.alias());

			if(key == "main")
			{
				// mainをフィルタリング
				dict.Add("main", _model[_currentCharaId].main);
			}else{
				// eventをフィルタリング
				foreach(var episode_id in _model[_currentCharaId].events.Keys)
				{
					// Events are keyed by episode and then by scene number, and null entries at
					// either level are skipped. Keys are joined with an underscore, e.g. episode
					// "12" scene "3" gives "12_3".
					if(null == _model[_currentCharaId].events[episode_id]){ continue; }// Nullなら連番データ
					foreach(var scene_number in _model[_currentCharaId].events[episode_id].Keys)
					{
						if(null == _model[_currentCharaId].events[episode_id][scene_number]){ continue; }// Nullなら連番データ
						dict.Add(episode_id + "_" + scene_number, _model[_currentCharaId].events[episode_id][scene_number]);
					}
				}
			}


			// ROLL表示指示
			_roll.Show(dict); 

		}

		private void OnCgTapped(CgStatusModel cg)
		{
			// Input is disabled before the coroutine starts so further taps cannot begin a second
			// transition; ShowCgTransition turns it back on at the end.
			UICameraSet.EnableUI(false);

			StartCoroutine(ShowCgTransition(cg));
		}

		private IEnumerator ShowCgTransition(CgStatusModel cg)
		{
			// SE
			AudioManagerHolder.instance.audioManager.PlaySE(global::Game.Bacon.Sound.SE.OK.alias());

			FooterView.instance.Hide();
			ContentFade.FadeOut(null, 0.25f);
			while(!ContentFade.FadeCompleted()){ yield return null; }

			UIResolution.instance.SetLandscape();
			FooterView.instance.StoryMode();
			_cgTex.gameObject.SetActive(true);
			// The full-size image name comes from the thumbnail name with "_256" removed, e.g.
			// "cg_010_256" becomes "cg_010".
			AssetPoolHelper.SetImage(_cgTex, cg.fileName.Replace("_256", string.Empty), null );
			_cgTitle.text = cg.title;

			// コンテンツ表示
			FooterView.instance.Show();
			ContentFade.FadeIn(null, 0.25f);
			while (!ContentFade.FadeCompleted())
			{
				yield return null;
			}


			UICameraSet.EnableUI(true);
		}

		private void OnCgScreenTapped(UnityEngine.Object obj)
		{
			UICameraSet.EnableUI(false);
			StartCoroutine(HideCgTransition());
		}

		private IEnumerator HideCgTransition()
		{
			// SE
			AudioManagerHolder.instance.audioManager.PlaySE(global::Game.Bacon.Sound.SE.CANCEL.alias());

			FooterView.instance.Hide();
			ContentFade.FadeOut(null, 0.25f);
			while(!ContentFade.FadeCompleted()){ yield return null; }

			UIResolution.instance.SetPortrait();
			FooterView.instance.NormalMode();
			_cgTex.gameObject.SetActive(false);
			// The enlarged texture is released from the asset pool by the name of the texture
			// currently shown, after its object has been hidden.
			GameInstance.instance.assetPool.Unload(_cgTex.mainTexture.name);
			_cgTitle.text = string.Empty;

			// コンテンツ表示
			FooterView.instance.Show();
			ContentFade.FadeIn(null, 0.25f);
			while (!ContentFade.FadeCompleted())
			{
				yield return null;
			}

			UICameraSet.EnableUI(true);
		}
	}
}
