/*
 * Hosts one work puzzle play. It loads or receives the puzzle start settings, passes them to the
 * MainController, and reacts to the controller's stop, extend and end callbacks. OnLoad caps the
 * frame rate at 30, and OnGoto restores it. Extending goes through two confirmation dialogs and
 * then a server request; cancelling the first dialog runs the controller's last bonus. When the
 * puzzle ends, the stage result is passed on to the WorkResult scene.
 */
using Engine.Common;
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI;
using Engine.Platform.Unity.NGUI.Dialog;
using Game.Bacon;
using Game.Bacon.Puzzle;
using Game.Bacon.Puzzle.Common;
using Game.Bacon.Puzzle.Model;
using Game.Bacon.Puzzle.Sound;
using Game.Bacon.Sound;
using Game.Manager;
using Game.Model;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Bacon.View
{
	public class WorkPlayView : WorkView
	{
		private InteractionView _view;

		private PuzzleStartModel _model;
		private MainController _controller;

		private List<BoostItemModel> _boostItems;
		
		/// <summary>
		/// Without a MainController on this object, no stop, extend or end callbacks reach this
		/// view.
		/// </summary>
		protected override void Start()
		{
			if(_view == null)
			{
				_view = GetComponent<InteractionView>();
			}
			if(_controller == null)
			{
				_controller = GetComponent<MainController>();
			}

			//コールバック登録
			if(_controller != null)
			{
				_controller.puzzleStopAction = OnPuzzleStop;
				_controller.puzzleExtendAction = OnPuzzleExtend;
				_controller.puzzleEndAction = OnPuzzleEnd;
			}
		}

		public override IEnumerator OnPreLoad()
		{
			yield break;
		}
		
		public override IEnumerator OnLoad()
		{
			//FPS 安定させるために突貫
			Application.targetFrameRate = 30;
			yield return StartCoroutine(base.OnLoad());
			FooterView.instance.Hide();
			HeaderView.instance.Hide();

			var query = SceneSuite.SceneMediator.GetInstance().destinedSceneId;
			//単独シーンでなければリザルト画面から戻ってきている
			if(query.query.extraObject != null)
			{
				_model = query.query.extraObject as PuzzleStartModel;
			}
			else
			{
				_model = _homeModel.CreatePuzzleStartModel();
				_model.puzzleRule = new PuzzleRuleModel();
				yield return StartCoroutine(Build (_model));
				// Boost items are set to an empty list after the build, so a fresh start uses
				// none.
				_model.boostItems = new List<string>();
			}
			
			yield break;
		}
		
		public override IEnumerator OnInit()
		{
			UpdateView();
			// Waits for any running fade to finish, fades in over 0.25s and waits again before
			// starting the puzzle.
			while(!ContentFade.FadeCompleted())
			{
				yield return null;
			}
			ContentFade.FadeIn(null, 0.25f);
			while(!ContentFade.FadeCompleted())
			{
				yield return null;
			}
			PuzzleReady();
			StartCoroutine(PuzzleStart());
		}
		
		public override IEnumerator OnGoto()
		{
			ContentFade.FadeOut(null, 0.25f);
			while(!ContentFade.FadeCompleted())
			{
				yield return null;
			}
			//FPS
			Application.targetFrameRate = Constants.targetFrameRate;
		}
		
		public override IEnumerator OnUnLoad()
		{
			UnLoadVoice();
			yield break;
		}
		
		public void UpdateView()
		{
		}

		//パズルに情報を渡す
		private void PuzzleReady()
		{
			if(_controller == null)
			{
				return;
			}
			//コティ課金
			if(UserDataManager.instance.userModel.diamond >= _model.puzzleRule.extendCost)
			{
				_model.puzzleRule.extendEnabled = true;
			}
			_model.puzzleRule.targetCharaId = _homeModel.targetCharacter;

			var result = new StageResultModel();
			result.puzzleSessionId = _model.puzzleSessionId;

			//アイテム使用、選択情報
			for(int i = 0; i < _model.boostItems.Count; i++)
			{
				SetBoostItem(BoostItemTypeExtension.GetType(_model.boostItems[i]), true);
			}

			//メインにセット
			_controller.Init(_model.puzzleRule, result);

			if(_homeModel != null && _homeModel.targetCharacter != null)
			{
				if(_homeModel.route[_homeModel.targetCharacter] != null)
				{
					_controller.mainViewController.mainView.SetBackground(_homeModel.route[_homeModel.targetCharacter].bgImage);
				}
			}
		}

		private IEnumerator PuzzleStart()
		{
			if(_controller == null)
			{
				yield break;
			}

			// BGM and multi-touch start only after the controller's start coroutine finishes.
			yield return StartCoroutine(_controller.PuzzleStart());

			//BGM
			PuzzleManager<SoundManager>.instance.PlayBGM(Game.Bacon.Sound.BGM.PuzzleIn);
			//マルチタップ可
			UICameraSet.EnableMultiTouch(true);
			Input.multiTouchEnabled = true;
		}

		private void OnPuzzleStop()
		{
			Close();
		}

		private void OnPuzzleExtend()
		{
			ShowExtendDialog();
		}

		private void OnPuzzleEnd()
		{
			StartCoroutine(ShowResult());
		}

		//ダイアログを表示
		private void ShowExtendDialog()
		{
			var dialog = DialogStack.instance.Push(DialogContentType.WorkContinue)
				.OnCancelEvent(PuzzleExtendCancel)
				.OnCancelPop()
				.OnConfirmPop();
			// The message placeholders receive the extend cost and the current diamond balance.
			dialog.content.ReplaceMessage(new[]{_model.puzzleRule.extendCost.ToString(), UserDataManager.instance.userModel.diamond.ToString()});

			dialog.OnConfirmEvent(() => {
				// The handler clears itself before acting, so a second confirm does nothing more.
				dialog.onConfirm = null;
				PuzzleExtendCofirm();
			});
		}

		private void PuzzleExtendCofirm()
		{
			var dialog = DialogStack.instance.PushCommonDialog("延長確認", "本当に延長しますか？", null, PuzzleExtendCancel)
				.OnConfirmPop()
				.OnCancelPop();
			dialog.OnConfirmEvent(() => {
				dialog.onConfirm = null;
				StartCoroutine(PostExtend());
			});
		}

		//延長キャンセル
		private void PuzzleExtendCancel()
		{
			if(_controller == null)
			{
				return;
			}
			StartCoroutine(_controller.LastBonus());
		}

		//延長申請
		private IEnumerator PostExtend()
		{
			//延長処理
			var model = _homeModel.CreatePuzzleExtendModel();
			model.puzzleSessionId = _model.puzzleSessionId;
			yield return StartCoroutine(Build (model));
			// On failure the extend dialog is shown again, so the player can retry or cancel.
			if(model.IsSuccess())
			{
				//ビルドに時間がかかって申請中のアイコンが出るので数字いじった
				yield return new WaitForSeconds(0.5f);
				StartCoroutine(_controller.PuzzleExtend());
			}
			else
			{
				ShowExtendDialog();
			}
		}

		private IEnumerator ShowResult()
		{
			// Waits 2s after the end, stops the BGM and moves to WorkResult with the controller's
			// stage result attached.
			yield return new WaitForSeconds(2f);
			
			PuzzleManager<SoundManager>.instance.StopBGM(1f);
			//リザルトの情報を渡して遷移
			var next = GetNextSceneId("/WorkResult");
			if(_controller != null)
			{
				next.query.SetExtraObject(_controller.stageResult);
			}

			SceneSuite.SceneMediator.GetInstance().Goto(next, false);

			yield return 0;
		}

		//遷移元に戻る
		public void Close()
		{
			// Goes back to the work top after refreshing either the event index or the home index,
			// depending on IsEvent.
			if(IsEvent())
			{
				StartCoroutine(UpdateEventIndex(ShowWorkTop));
			}
			else
			{
				StartCoroutine(UpdateHomeIndex(ShowWorkTop));
			}
		}

		public void SetBoostItem(BoostItemType type, bool flag)
		{
			// TaskCut ignores flag and replaces typeNum with taskCutNum; other types not listed
			// leave the rule unchanged.
			switch(type)
			{
			case BoostItemType.DropRateUp:
				_model.puzzleRule.isDropRateUp = flag;
				break;
				
			case BoostItemType.RareRateUp:
				_model.puzzleRule.isRareRateUp = flag;
				break;
				
			case BoostItemType.TimeBonus:
				_model.puzzleRule.isTimeBonus = flag;
				break;
					
			case BoostItemType.TaskCut:
				_model.puzzleRule.typeNum = _model.puzzleRule.taskCutNum;
				break;

			case BoostItemType.PresetItem:
				_model.puzzleRule.presetItem = flag;
				break;
		
			case BoostItemType.AutoPlay:
				_model.puzzleRule.isAutoPlay = flag;
				break;
			}
		}
	}
}
