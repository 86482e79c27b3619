/*
 * Runs the extra menu scene, which shows three buttons leading to the album, profile and
 * mini-episode child scenes. Each button passes its part of an ExtraIndexModel fetched through the
 * loading view. OnLoad starts the background and model loads, and OnInit fades in and pops the
 * buttons to full scale. A tap animates the buttons and navigates. OnGoto either waits for that
 * animation or, when leaving this branch, fades out and restores the header and footer.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using Engine.Common;
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI;
using Engine.Sound;
using Game.Bacon.Sound;
using Engine.Platform.Unity.NGUI.Dialog;
using SceneSuite;

namespace Game.Bacon.View{
	public class ExtraView : SceneObject{
#pragma warning disable 649
		[SerializeField]UITexture _bg;
		[SerializeField]InteractionView _albumBtn;
		[SerializeField]InteractionView _profileBtn;
		[SerializeField]InteractionView _miniEpisodeBtn;
#pragma warning restore 649
		Game.Model.ExtraIndexModel _model;

		void Start(){}
		public override System.Collections.IEnumerator OnPreLoad(){
			yield break;
		}
		public override System.Collections.IEnumerator OnLoad(){
			SingletonBehaviour<FooterView>.instance.Show();
			SingletonBehaviour<HeaderView>.instance.Hide();
			Singleton<GameInstance>.instance.assetPool.Load("bg_049_256", OnBgLoad);
			_model = new Game.Model.ExtraIndexModel();
			SingletonBehaviour<LoadingView>.instance.Cleanup();
			// Tap handlers are attached only after the model has arrived, because each one hands a
			// part of the model to its child scene.
			SingletonBehaviour<LoadingView>.instance.RequestModel<Game.Model.ExtraIndexModel>(_model, (model) => {
                _albumBtn.tappedAction +=     Goto(_albumBtn,     "Album",         _model.album);
                _profileBtn.tappedAction +=   Goto(_profileBtn,   "Profile",       _model.profile);
                _miniEpisodeBtn.tappedAction +=   Goto(_miniEpisodeBtn,   "MiniEpisode",    _model.miniEpisode);
            });
			SingletonBehaviour<HeaderView>.instance.Hide();
			yield break;
		}
		public override System.Collections.IEnumerator OnInit(){
			FooterView.instance.ShowHome();
			FooterView.instance.SetPrevious("/Game/Home");
            // Waits for any fade still running, fades in, then waits for the loading view to flush
            // before it animates the buttons.
            while(false == ContentFade.FadeCompleted()) {
                yield return null;
            }
			ContentFade.FadeIn();
            while(false == ContentFade.FadeCompleted()) {
                yield return null;
            }
            yield return StartCoroutine(SingletonBehaviour<LoadingView>.instance.Flush());

			_albumBtn.transform.localPosition = new Vector3(-200f, 0, 0);
            _profileBtn.transform.localPosition = new Vector3(0f, 0, 0);
            _miniEpisodeBtn.transform.localPosition = new Vector3(200f, 0, 0);

			_albumBtn.alpha = 1f;
			_profileBtn.alpha = 1f;
			_miniEpisodeBtn.alpha = 1f;

			// The buttons grow back to full scale with an overshoot; the exit paths shrink them to
			// zero.
			_albumBtn.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack);
			_profileBtn.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack);
			_miniEpisodeBtn.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack);
			yield break;
		}
		public override System.Collections.IEnumerator OnGoto(){
            while(false == ContentFade.FadeCompleted()) {
                yield return null;
            }

			// A destination under this scene's path is a child menu, and the half-second wait lets
			// the tap animation from Goto play before the change. Any other destination fades out
			// and undoes the header and footer changes made for this screen.
			if(SceneMediator.GetInstance().destinedSceneId.path.Contains(scenePath)) {
                yield return new WaitForSeconds(0.5f);
            }
			else{
				ContentFade.FadeOut();
				while(false == ContentFade.FadeCompleted()) {
					yield return null;
				}
				_albumBtn.transform.DOScale(Vector3.zero, 0.25f).SetEase(Ease.InBack);
				_profileBtn.transform.DOScale(Vector3.zero, 0.25f).SetEase(Ease.InBack);
				_miniEpisodeBtn.transform.DOScale(Vector3.zero, 0.25f).SetEase(Ease.InBack);

				SingletonBehaviour<HeaderView>.instance.Show();
				SingletonBehaviour<FooterView>.instance.HideHome();
				SingletonBehaviour<FooterView>.instance.HidePrevious();
				Singleton<GameInstance>.instance.assetPool.Unload("bg_049_256");
			}
			yield break;
		}
		public override System.Collections.IEnumerator OnUnLoad(){
			yield break;
		}

		void GitaiNotify(){
			Singleton<DialogStack>.instance.PushCommonPopup(string.Empty, "擬態中はエクストラを表示できません。", (System.Action)null);
		}
		void OnBgLoad(IAsset asset){
			_bg.mainTexture = asset.asset as Texture;
		}

        System.Action<UnityEngine.Object> Goto(InteractionView btn, string child_path, object extra_obj)
        {
			return (obj) =>
			{
                // While gitai is on, a tap only shows a notice and nothing navigates.
                if (Game.Manager.UserDataManager.instance.gitai)
                {
					Singleton<DialogStack>.instance.PushCommonPopup(string.Empty, "擬態中はエクストラを表示できません。", (System.Action)null);
                    return;
                }
                Singleton<AudioManagerHolder>.instance.audioManager.PlaySE(Bacon.Sound.SE.OK.alias());
				// The two buttons that were not tapped shrink away, and the tapped one floats up
				// 50 units and fades out over 0.5 s.
				if (btn != _albumBtn)
				{
                    _albumBtn.transform.DOScale(Vector3.zero, 0.25f).SetEase(Ease.InBack);
				}
				if (btn != _profileBtn)
				{
                    _profileBtn.transform.DOScale(Vector3.zero, 0.25f).SetEase(Ease.InBack);
				}
				if (btn != _miniEpisodeBtn)
				{
					_miniEpisodeBtn.transform.DOScale(Vector3.zero, 0.25f).SetEase(Ease.InBack);
				}
                btn.transform.DOLocalMoveY(btn.transform.localPosition.y + 50, 0.5f);
                DOTween.To((newValue) => {
                    btn.alpha = newValue;
                }, 1f, 0f, .5f).SetEase(Ease.InQuad);

                // The child scene id is this scene's path plus the child name, so a base of
                // /Game/Extra gives /Game/Extra/Album. The model part travels along as the query's
                // extra object.
                SceneId id = new SceneId(this.scenePath+"/"+child_path);
				id.query.SetExtraObject(extra_obj);
                SceneMediator.GetInstance().Goto(id);
            };
        }
	}
}
