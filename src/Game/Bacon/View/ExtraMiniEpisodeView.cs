/*
 * Lists each character's mini episodes in ranges of up to 20 and plays a chosen one with a novel
 * interpreter. The scene query's extra object gives the unlocked episode numbers per character,
 * and the master model gives the full episode set. Choosing a character builds the range buttons
 * and the unlock rate, then taps the first range; a range tap builds the summaries and unlocked
 * flags for the list. Picking an episode loads its scenario and then the "define" script in
 * sequence. StoryLoadFinishRoutine instantiates the interpreter template chosen by the scenario's
 * initialize keyword. When the story finishes, FinishRoutine destroys the interpreter and fades
 * the list back in.
 */
using System.Collections.Generic;
using SceneSuite;
using UnityEngine;
using System.Collections;
using Engine.Platform.Unity;
using Engine.Common;
using Engine.Platform.Unity.NGUI;
using Game.Bacon.Novel;
using Engine.Platform.Unity.NGUI.Dialog;
using System;
using Game.Bacon;
using static Game.Model.MasterModel;
using Game.Manager;
using Game.Bacon.Extra;
using static Game.Model.ExtraIndexModel;
using Engine.Sound;
using Game.Bacon.Sound;
using Game.Model;

namespace Game.Bacon.View
{
	public class ExtraMiniEpisodeView : SceneObject
	{
		// 解放済み、ミニを格納した配列
		private Dictionary<string, List<int>> _model = null;

		// Components
		[SerializeField] private AlbumCharacterSelectView _character;
		[SerializeField] private HorizontalButtonListView _button;
		[SerializeField] private MiniEpisodeListView _list;
		[SerializeField] private UILabel _rate;
		private string _currentCharaId;

		public NovelBaseInterpreter normalSrc;
		public NovelBaseInterpreter lineSrc;
		public NovelBaseInterpreter romanceSrc;
		private NovelBaseInterpreter _novel;
		private string _story;

		private void Start()
		{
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
			// 遷移データチェック
			_model = SceneMediator.GetInstance().destinedSceneId.query.extraObject as Dictionary<string, List<int>>;
			_rate.text = string.Empty;
			if(null == _model){
				DialogStack.instance.PushCommonPopup("エラー", "エピソードデータがありません", 
				() => SceneMediator.GetInstance().Goto(sceneId.Parent));
				yield break;
			}

			_button.confirmEvent += _button_confirmEvent;
			_character.onChangeEvent += _character_onChangeEvent;

			// キャラ選択初期化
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
				// The notice waits for onProcessComplete so it shows once the parent scene is
				// ready, and GitaiNotify unsubscribes itself after one call.
				SceneMediator.GetInstance().onProcessComplete.Add(GitaiNotify);
				SceneMediator.GetInstance().Goto(sceneId.Parent);
			}
		}

		private void GitaiNotify()
		{
			DialogStack.instance.PushCommonPopup(string.Empty, "擬態中はエクストラを表示できません。", null);
			SceneMediator.GetInstance().onProcessComplete.Remove(GitaiNotify);
		}

		private void _character_onChangeEvent (string chara_id)
		{
			var max = GameInstance.instance.masterModel.miniEpisode[chara_id].episode.Count;
			var key_values = new List<string>();
			var key_codes = new List<string>();
			// The zero format pads every number to the digit count of max, e.g. max 120 gives
			// "000", so labels read "001-020". key_codes keep unpadded numbers such as "1-20" for
			// parsing in _button_confirmEvent.
			var range = max.ToString().Length;

			var range_string = string.Empty;
			for(; 0 < range; range--)
			{
				range_string += "0";
			}

			// Ranges step by 20 from 1; the last range ends at max, e.g. max 45 gives 1-20,
			// 21-40, 41-45. With max 0 no range is made.
			for(int i=1; i<=max; i+=20)
			{
				key_values.Add((i).ToString(range_string) + "-" + Mathf.Min(i+19, max).ToString(range_string));
				key_codes.Add((i).ToString() + "-" + Mathf.Min(i+19, max).ToString());
			}
			_button.Init(130, key_values, key_codes);

			// %
			float rate = 100f * _model[chara_id].Count / max;
			_rate.text = "解放率 " + Mathf.FloorToInt(rate) + "％";

			_currentCharaId = chara_id;

			if(0 < key_codes.Count)
			{
				_button.Tap(key_codes[0]);
			}
		}

		private void _button_confirmEvent(string episode_serial_no_range_code)
		{
			// SE
			AudioManagerHolder.instance.audioManager.PlaySE(global::Game.Bacon.Sound.SE.OK.alias());

			// The code is split on '-' ("-"[0] is that char), e.g. "21-40" gives from 21 and to
			// 40, both inclusive.
			var from = int.Parse(episode_serial_no_range_code.Split("-"[0])[0]);
			var to   = int.Parse(episode_serial_no_range_code.Split("-"[0])[1]);

			var exists = new List<bool>();
			var dict = new List<MiniEpisodeSummaryModel>();

			// Looks up every number in the range in the master episode dictionary by string key.
			for(int i=from; i<=to; i++)
			{
				dict.Add(GameInstance.instance.masterModel.miniEpisode[_currentCharaId].episode[i.ToString()]);
				// exists lines up index by index with dict and marks which listed episodes the
				// character has unlocked.
				if(_model[_currentCharaId].Contains(i))
				{
					exists.Add(true);
				}else{
					exists.Add(false);
				}
			}

			_list.Init(_currentCharaId, dict, exists, LoadEpisode);
		}

		private void LoadEpisode(string chara_id, string episode_id)
		{
			// Input stays off from here until the story's "onload" trigger or LoadFailed turns it
			// back on.
			UICameraSet.EnableUI(false);
			ContentFade.FadeOut(null, 0.25f);

			FooterView.instance.Hide();
			AudioManagerHolder.instance.audioManager.StopBGM(1);


			// Only the first filename of the episode's "mini" master entry is loaded.
			var file_name = GameInstance.instance.masterModel.episode["mini"][episode_id].filename(0);
			Game.Bacon.Novel.StoryLoader.Load(this, file_name, 
				LoadDefine, (obj) => { Debug.LogWarning("scenarioロードしっぱい"); LoadFailed(); }
			);
		}

		void LoadDefine(string episode)
		{
			// The scenario text is kept here until the define script arrives, because StartStory
			// receives only the define text.
			_story = episode;
			Game.Bacon.Novel.StoryLoader.Load(this, "define",
				StartStory, (obj) => { Debug.LogWarning("defineロードしっぱい"); LoadFailed(); }
			);
		}

		// A load that fails gives back the list that LoadEpisode faded out and locked.
		void LoadFailed()
		{
			FooterView.instance.Show();
			ContentFade.FadeIn(null, 0.25f);
			UICameraSet.EnableUI(true);
		}

		void StartStory(string define)
		{
			// 演出ブロッキング & step 1フレーム遅延
			StartCoroutine(StoryLoadFinishRoutine(define));
		}

		private IEnumerator StoryLoadFinishRoutine(string define)
		{
			// Waits for the fade-out that LoadEpisode began, which may still be running when
			// loading finishes.
			while(!ContentFade.FadeCompleted())
			{
				yield return null;   
			}

			_list.gameObject.SetActive(false);

			// 操作できない、ローディング表示なので
			FooterView.instance.Show();
			LoadingView.instance.Show();
			_novel = null;

			CameraSet.Fetch("UI").backgroundColor = Color.black;// エピソード終了後、カメラの背景色を戻さないと白に見える。
			// The scenario's initialize keyword picks the interpreter template, the orientation
			// and the footer mode. Checks run in this order, so a scenario containing several
			// keywords takes the first match.
			if(_story.Contains("initialize_normal"))
			{
				// ノーマルモード
				UIResolution.instance.SetPortrait();
				_novel = (NovelBaseInterpreter) GameObject.Instantiate(normalSrc);
				FooterView.instance.StoryMode();
			}else if(_story.Contains("initialize_line"))
			{
				// LINEモード
				UIResolution.instance.SetPortrait();
				_novel = (NovelBaseInterpreter) GameObject.Instantiate(lineSrc);
				FooterView.instance.Hide();
			}else if(_story.Contains("initialize_romance"))
			{
				// ロマンスアドベンチャーモード
				UIResolution.instance.SetLandscape();
				_novel = (NovelBaseInterpreter) GameObject.Instantiate(romanceSrc);
				_novel.isRomance = true;
				FooterView.instance.StoryMode();
			}
			_novel.transform.ResetTo(gameObject);

			_novel.onFinish += (obj) => 
			{
				StartCoroutine(FinishRoutine());//コルーチン化
			};

			_novel.onSuspend           += () => {  };
			_novel.onError             += (error_string) => {  };
			_novel.onProcess           += (process_line) => { };
			// Progress adds the current item's fraction to the finished count, e.g. 2 done of 5
			// with the third at 0.5 gives (0.5 + 2) / 5 = 0.5.
			_novel.onLoadProgress      += delegate(int current_count, int max_count, float current_item_progress){	
				float progress = (current_item_progress + current_count) / max_count;
				LoadingView.instance.SetProgress(current_count, max_count, progress);
			};
			// The script's "onload" trigger ends the loading phase: the footer, the fade-in and
			// input come back only then.
			_novel.onTrigger += delegate(Elranix.ArgsStack args, Elranix.IProcess process) {
				if("onload" ==args.String(0))
				{
					FooterView.instance.Show();
					ContentFade.FadeIn(null, 0.25f);
					LoadingView.instance.Hide();
					UICameraSet.EnableUI(true);
				}
			};

			_novel._suspendButton.alpha = 0;

			// 演出初期化と開始
			_novel.Init();
			// define is loaded before the scenario text, and the default registers and name
			// replacement strings are set before Run is called.
			_novel.LoadText(define);
			_novel.LoadText(_story);
			_novel.SetDefaultRegister("vol_知夏", 1f);
			_novel.SetDefaultRegister("vol_一秋", 1f);
			_novel.SetDefaultRegister("vol_春人", 1f);
			_novel.SetDefaultRegister("vol_真冬", 1f);
			_novel.SetDefaultRegister("current_target_character_id", 0);

			_novel.SetReplaceString("＠苗字＠＠", UserDataManager.instance.heroLastName);
			_novel.SetReplaceString("＠名前＠＠", UserDataManager.instance.heroFirstName);
			_novel.SetReplaceString("＠３", "ＬＩＥＮ");

			// 選択肢
			_novel.SetSelectedChoice(new int[0]);
			_novel.gameObject.SetActive(true);
			_novel.Run();
		}

		private IEnumerator FinishRoutine()
		{
			UICameraSet.EnableUI(false);

			ContentFade.FadeOut(null, 0.25f);
			FooterView.instance.Hide();
			while(!ContentFade.FadeCompleted())
			{
				yield return null;
			}

			// The interpreter is destroyed only after the fade-out has hidden it; the list is then
			// re-shown and faded in.
			Destroy(_novel.gameObject);

			_list.gameObject.SetActive(true);
			FooterView.instance.Show();
			FooterView.instance.NormalMode();
			ContentFade.FadeIn(null, 0.25f);
			while(!ContentFade.FadeCompleted())
			{
				yield return null;
			}
			UICameraSet.EnableUI(true);
		}
	}
}
