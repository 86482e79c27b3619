/*
 * Plays one home-screen promotion as a coroutine: Init runs a slideshow dialog or a scripted story
 * chosen by model.type, then sets isAdded, even for an unrecognised type. Both paths poll the
 * shared _finished flag, which dialog confirms, load errors and the novel's onFinish set. A story
 * loads in a chain (story file, then "define" in StoryLoadFinish, then DefineLoadFinish builds and
 * runs the interpreter), after which Story fades out, destroys it and restores header, footer and
 * UI.
 */
using Engine.Common;
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI;
using Engine.Platform.Unity.NGUI.Dialog;
using Engine.Sound;
using Game.Bacon.Novel;
using Game.Manager;
using Game.Model;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Bacon.View.Home {
	public class PromotionView : MonoBehaviour {

		/// <summary>
		/// Single wait flag polled once per frame by SlideShow and Story; every completion and
		/// error callback sets it.
		/// </summary>
		private bool _finished;

		/// <summary>
		/// True once Init has finished, so HomeView can start the next promotion.
		/// </summary>
		public bool isAdded { get; private set; }

		private string _story;

		/// <summary>
		/// Set by DefineLoadFinish; Story destroys its game object afterwards only when it is not
		/// null.
		/// </summary>
		private NovelBaseInterpreter _novel;

		public IEnumerator Init(HomeIndexModel.PromotionModel model) {
			switch (model.type) {
			case "slideshow":
				// スライドショーを表示
				yield return StartCoroutine(SlideShow(model));
				break;
			case "story":
				// ストーリーを再生
				yield return StartCoroutine(Story(model));
				break;
			}
			isAdded = true;
		}

		private IEnumerator SlideShow(HomeIndexModel.PromotionModel model) {
			// 画像表示
			var ss = (SlideShowDialogContent)Singleton<DialogStack>.instance.Push(DialogContentType.SlideShow).content;
			ss.span = 570;//スライドの表示時間(設定可能)
			ss.AsyncSetImages(new List<string>(model.args));

			// クローズさせないようにする
			ss.dialog.OnConfirmPop();
			ss.dialog.OnConfirmEvent(() => _finished = true);

			while (!_finished) {
				yield return null;
			}
		}

		private IEnumerator Story(HomeIndexModel.PromotionModel model) {
			// Input stays off until the script's onload trigger or the final fade-in turns it back
			// on.
			UICameraSet.EnableUI(false);

			// With three or more args, args[0] and args[1] fill the intro popup and args[2] is the
			// story file, so an intro needs three args.
			if (2 < model.args.Length) {
				// 説明
				Singleton<DialogStack>.instance.PushCommonPopup(model.args[0], model.args[1], () => _finished = true);

				while (!_finished) {
					yield return null;
				}

				// Reset so the wait for the story load and playback below does not end at once.
				_finished = false;
			}

			ContentFade.FadeOut();

			SingletonBehaviour<HeaderView>.instance.Hide();
			SingletonBehaviour<FooterView>.instance.Hide();

			Singleton<AudioManagerHolder>.instance.audioManager.StopBGM();

			// For example args {title, text, file} loads file after the popup, while a single arg
			// {file} loads args[0] with no popup.
			var filename = 2 < model.args.Length ? model.args[2] : model.args[0];
			StoryLoader.Load(this, filename, StoryLoadFinish, onerror: obj => {
				Debug.LogWarning("scenarioロードしっぱい");
				_finished = true;
			});

			while (!_finished) {
				yield return null;
			}

			// Input is switched off again because the onload trigger re-enabled it while the story
			// played.
			UICameraSet.EnableUI(false);

			ContentFade.FadeOut();

			SingletonBehaviour<FooterView>.instance.Hide();

			while (!ContentFade.FadeCompleted()) {
				yield return null;
			}

			if (_novel != null) {
				Destroy(_novel.gameObject);
			}
			SingletonBehaviour<HeaderView>.instance.Show();
			SingletonBehaviour<FooterView>.instance.Show();
			SingletonBehaviour<FooterView>.instance.NormalMode();

			ContentFade.FadeIn();

			while (!ContentFade.FadeCompleted()) {
				yield return null;
			}

			UICameraSet.EnableUI(true);
		}

		/// <summary>
		/// Keeps the story text and chains the load of the "define" script; a failure there sets
		/// _finished so Story stops waiting.
		/// </summary>
		private void StoryLoadFinish(string stroy) {
			_story = stroy;
			StoryLoader.Load(this, "define", DefineLoadFinish, onerror: obj => {
				Debug.LogWarning("defineロードしっぱい");
				_finished = true;
			});
		}

		private void DefineLoadFinish(string define) {
			_novel = null;

			CameraSet.Fetch("UI").backgroundColor = Color.black;
			SingletonBehaviour<UIResolution>.instance.SetPortrait();

			_novel = Instantiate(Resources.Load<GameObject>("Prefabs/Novel/NormalNovel")).GetComponent<NovelBaseInterpreter>();
			BoxCollider brender = _novel.gameObject.AddComponent<BoxCollider>();
			brender.size = new Vector3(2000, 2000, 0);
			SingletonBehaviour<FooterView>.instance.StoryMode();
			SingletonBehaviour<LoadingView>.instance.Show();
			_novel.transform.ResetTo(gameObject);

			_novel.onFinish += obj => {
				_finished = true;
			};
			_novel.onSuspend += () => {
			};
			_novel.onError += error_string => {
			};
			_novel.onProcess += process_line => {
			};
			_novel.onLoadProgress += (current_count, max_count, current_item_progress) => {
				// Finished items plus the current item's fraction: 2 items done and 0.5 of the
				// third out of 5 gives (0.5 + 2) / 5 = 0.5.
				float progress = (current_item_progress + current_count) / max_count;
				SingletonBehaviour<LoadingView>.instance.SetProgress(current_count, max_count, progress);
			};
			_novel.onTrigger += (args, process) => {
				// An "onload" trigger from the script undoes the fade and input lock set up in
				// Story and hides the loading view.
				if ("onload" == args.String(0)) {
					SingletonBehaviour<FooterView>.instance.Show();
					ContentFade.FadeIn();
					UICameraSet.EnableUI(true);
					SingletonBehaviour<LoadingView>.instance.Hide();
				}
			};

			_novel._suspendButton.alpha = 0.0f;

			_novel.Init();

			_novel.LoadText(define);
			_novel.LoadText(_story);

			_novel.SetDefaultRegister("vol_知夏", 1.0f);
			_novel.SetDefaultRegister("vol_一秋", 1.0f);
			_novel.SetDefaultRegister("vol_春人", 1.0f);
			_novel.SetDefaultRegister("vol_真冬", 1.0f);
			_novel.SetDefaultRegister("current_target_character_id", 0);

			// Placeholder tokens in the script text are replaced with the stored hero last and
			// first names and a fixed string.
			_novel.SetReplaceString("＠苗字＠＠", UserDataManager.instance.heroLastName);
			_novel.SetReplaceString("＠名前＠＠", UserDataManager.instance.heroFirstName);
			_novel.SetReplaceString("＠３", "ＬＩＥＮ");

			_novel.SetSelectedChoice(null);
			_novel.gameObject.SetActive(true);

			_novel.Run();
		}
	}
}
