/*
 * Presents the puzzle session: score, time bar, fever, combo and energy drink on MainView, plus
 * chibi theater reactions and sound effects. MainController calls Init with the timer and calls
 * UpdateView each frame while the timer runs. It also awaits the coroutines for start, time-up,
 * extend and last bonus. OnPuzzleEvent is subscribed after the controller's own handler, so it
 * reads combo, state and energy values the controller has just copied into the shared models.
 */
using UnityEngine;
using System.Collections;

namespace Game.Bacon.Puzzle
{
	using View;
	using Model;
	using Common;
	using Sound;
	using Type;
	using Utility;

	public class MainViewController : MonoBehaviour
	{
		private PuzzleRuleModel _puzzleRule;
		private StageResultModel _stageResult;

        public MainView mainView;
		public ChibiTheaterController chibiTheater;
		public DebugLogView debugLogView;

		/// <summary>
		/// Falls back to a MainView on the same object when none is assigned.
		/// </summary>
		void Start()
		{
			if (mainView == null) mainView = GetComponent<MainView>();
			if (mainView == null)
			{
				return;
			}
		}

        /// <summary>
        /// Starts the display at the timer's full base time with a full progress bar. An unassigned
        /// mainView or chibiTheater is skipped.
        /// </summary>
        public void Init(PuzzleRuleModel puzzleRule, StageResultModel stageResult, PuzzleTimer timer)
		{
			_puzzleRule = puzzleRule;
			_stageResult = stageResult;

            if (mainView != null)
            {
    			mainView.Init();
    			mainView.SetTime(timer.baseTime);
    			mainView.SetTimeProgress(1f);
            }

			if (chibiTheater != null) chibiTheater.Init(_puzzleRule.targetCharaId);
			if (debugLogView != null) debugLogView.gameObject.SetActive(false);
		}

		void Update()
		{
		}

		/// <summary>
		/// Score and combo time refresh on every call, but the time display freezes once the last
		/// bonus begins.
		/// </summary>
		public void UpdateView(PuzzleTimer timer)
		{
			mainView.SetScore(_stageResult.totalScore);
			mainView.SetComboTime(timer.currentComboTime);

			if (!_puzzleRule.isLastBonus) UpdateTime(timer);
		}

		/// <summary>
		/// In normal time it shows baseTime minus elapsed time and a bar of 1 - time/baseTime, so
		/// baseTime 60 at time 15 shows 45 and 0.75. In extend time the bar covers only time past
		/// baseTime. With baseTime 60, extendTime 10, endTime 70 and time 65, it shows 5 and 0.5. A
		/// time of zero or less shows zero with an empty bar.
		/// </summary>
		private void UpdateTime(PuzzleTimer timer)
		{
			var time = timer.currentTime;
			if (time > 0)
			{
				if (_puzzleRule.isExtendTime)
				{
					mainView.SetTime(timer.endTime - time);
					mainView.SetTimeProgress(1f - ((time - timer.baseTime) / (float)timer.extendTime));
                }
				else
				{
					mainView.SetTime(timer.baseTime - time);
					mainView.SetTimeProgress(1f - (time / timer.baseTime));
                }
			}
			else
			{
				mainView.SetTime(0f);
				mainView.SetTimeProgress(0f);
			}
		}

		#region screen action
		/// <summary>
		/// Events not handled here, such as PuzzleEnd, hints, StateEnd and StateExtend, cause no
		/// view change.
		/// </summary>
		public void OnPuzzleEvent(PuzzleTimer timer, PuzzleTimer.Event puzzleEvent)
		{
			switch (puzzleEvent)
			{
				case PuzzleTimer.Event.PuzzleStart:
					break;
				case PuzzleTimer.Event.FeverStart:
					FeverStart();
					break;
				case PuzzleTimer.Event.FeverEnd:
					FeverEnd();
					break;
				case PuzzleTimer.Event.ComboStart:
					break;
				case PuzzleTimer.Event.ComboUpdate:
					ComboUpdate(timer.currentCombo);
					break;
				case PuzzleTimer.Event.ComboEnd:
					ComboEnd();
					break;
				case PuzzleTimer.Event.StateStart:
				case PuzzleTimer.Event.StateChange:
					StateChange();
					break;
				case PuzzleTimer.Event.DrinkUpdate:
					DrinkUpdate();
					break;
				case PuzzleTimer.Event.DrinkFull:
					DrinkFull();
					break;
				case PuzzleTimer.Event.CountDownStart:
					CountDownStart();
					break;
				case PuzzleTimer.Event.CountDown:
					CountDown();
					break;
			}
        }

        public IEnumerator PuzzleStart()
        {
            mainView.SetFever(false);

    		mainView.SetScore(0);
    		mainView.SetDrinkLabel(0f, _puzzleRule.energyMax);
    		mainView.SetDrinkProgress(0f, false);

			yield return StartCoroutine(mainView.StartAnimation());

			chibiTheater.PuzzleStart();

			PuzzleManager<SoundManager>.instance.PlaySE(SEType.Start, 1, false, 0.1f);

			mainView.SetPauseEnabled(true);
        }

		/// <summary>
		/// Disables pause and stops the countdown and fever display before the time-up animation,
		/// which the caller awaits.
		/// </summary>
		public IEnumerator TimeUp()
		{
			mainView.SetPauseEnabled(false);

			mainView.CountDownStop();
			mainView.SetFever(false);

			PuzzleManager<SoundManager>.instance.PlaySE(SEType.End, 1, false, 0.1f);

			yield return StartCoroutine(mainView.TimeUpAnimation());
		}

		/// <summary>
		/// Finishes within a single step, so the controller does not wait on it.
		/// </summary>
		public IEnumerator PuzzleEnd()
		{
			mainView.SetPauseEnabled(false);

			mainView.CountDownStop();
			mainView.SetFever(false);

			chibiTheater.PuzzleEnd();

			PuzzleManager<SoundManager>.instance.PlaySE(SEType.End, 1, false, 0.1f);

			yield break;
		}

        private void FeverStart()
        {
			mainView.SetFever(true);

			chibiTheater.FeverStart();

			// Counts each fever start into the stage result.
			_stageResult.feverNum++;

			PuzzleManager<SoundManager>.instance.PlaySE(SEType.FeverStart, 1, false, 0.1f);
		}

		private void FeverEnd()
        {
			mainView.SetFever(false);

			chibiTheater.FeverEnd();
		}

		private void ComboUpdate(int combo)
		{
			// Reads the combo from the result model, which the controller set for this same event,
			// rather than from the parameter.
			mainView.SetCombo(_stageResult.currentCombo);

			if (!_puzzleRule.isLastBonus) chibiTheater.ComboUpdate(_stageResult.currentCombo);
		}

		private void ComboEnd()
		{
			if (!_puzzleRule.isLastBonus) chibiTheater.ComboEnd();
		}

		private void CountDownStart()
		{
			mainView.CountDownStart();
			chibiTheater.CountDownStart();

			PuzzleManager<SoundManager>.instance.PlaySE(SEType.CountDown, 1, false, 0.1f);
		}

		private void CountDown()
		{
			PuzzleManager<SoundManager>.instance.PlaySE(SEType.CountDown, 1, false, 0.1f);
		}

		private void StateChange()
		{
			// Makes no chibi change while no state has been set.
			if (_puzzleRule.currentState == null) return;
			var state = _puzzleRule.currentState.name;

			// ちびキャラ変更
			chibiTheater.StateChange(state);
		}

		/// <summary>
		/// Reuses the start animation, then switches the display to extend time and re-enables
		/// pause.
		/// </summary>
		public IEnumerator StateExtend()
		{
			yield return StartCoroutine(mainView.StartAnimation());

			mainView.CountDownStop();

            mainView.SetExtendTime();

			chibiTheater.StateExtend();

			mainView.SetPauseEnabled(true);
		}

		public IEnumerator LastBonus()
		{
			mainView.SetPauseEnabled(false);
			mainView.SetFever(false);

			mainView.CountDownStop();

			yield return StartCoroutine(mainView.LastBonusAnimation());

			chibiTheater.LastBonus();
		}

		private void DrinkUpdate()
		{
			// Shows the energy values the controller copied from the timer, with the bar animated.
			mainView.SetDrinkLabel(_stageResult.currentEnergy, _puzzleRule.energyMax);
			mainView.SetDrinkProgress(_stageResult.currentEnergyValue, true);
		}

		private void DrinkFull()
		{
			// Empties the drink bar without animation; the controller separately increments
			// drinkStack for this event.
			mainView.SetDrinkProgress(0f, false);
			chibiTheater.DrinkFull();
		}

		public void ExecuteEffectBlock(BlockType type)
		{
			if (!_puzzleRule.isLastBonus)
			{
				chibiTheater.ExecuteEffectBlock(type);
			}
		}

		public void SetEffectLabel(string effect)
		{
			mainView.SetEffect(effect);
		}
		#endregion

		public void ResetBlocks()
		{
		}
	}
}
