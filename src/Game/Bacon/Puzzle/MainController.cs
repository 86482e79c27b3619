/*
 * Runs one puzzle session and connects the block grid, the game logic, the timer and the view.
 * Init runs once, and PuzzleStart calls it if needed. It hands the rule model to the manager
 * singletons, builds the grid and a MainLogic, and subscribes this controller, then the view, to
 * timer events. Each frame, Update ticks the timer, and LateUpdate drives matching, block updates
 * and generation while playing. The timer's StateExtend event leads to PuzzleExtendReady, which
 * either hands off to puzzleExtendAction or starts LastBonus. The PuzzleEnd event also starts
 * LastBonus, which finishes in PuzzleEnd.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Engine.Common;
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI.Dialog;

namespace Game.Bacon.Puzzle
{
	using Block;
	using Logic;
	using Model;
	using Common;
	using Sound;
	using Effect;
	using Type;
	using Utility;

	public class MainController : MonoBehaviour, BlockControllerDelegate
	{
		/// <summary>
		/// Set once by Init. Update and LateUpdate do nothing until it is true, and a second Init
		/// call returns at once.
		/// </summary>
		private bool _initialized;
		/// <summary>
		/// Seconds between auto matches, copied from the rule's autoWait in Init and passed to
		/// StartAutoMatch.
		/// </summary>
		private float _autoWait;
		private bool _isAuto;
		/// <summary>
		/// Gates all of LateUpdate. Pause is the only place that clears it.
		/// </summary>
		private bool _isPlaying;
		/// <summary>
		/// Gates only the Match step in LateUpdate; block updates and generation keep running while
		/// it is false.
		/// </summary>
		private bool _matchEnabled;
		/// <summary>
		/// Gates taps and swipes, and decides in ResetHint and OnMatchComplete whether the hint
		/// timer runs.
		/// </summary>
		private bool _swipeEnabled;
		/// <summary>
		/// Handle to the running auto-match coroutine, so a restart or a stop can halt it.
		/// </summary>
		private Coroutine _autoRoutine;
		private MainLogic _mainLogic;
		private PuzzleTimer _timer;

		[Header("View")]
		public MainViewController mainViewController;
		public UIPanel contentPanel;
		public UIPanel foregroundPanel;
		public GameObject effect;

		public Action puzzleStopAction;
		public Action puzzleExtendAction;
		public Action puzzleEndAction;

		[SerializeField]
		private bool _isLoop;

		[SerializeField]
		[Header("Puzzle Rule")]
		private PuzzleRuleModel _puzzleRule = new PuzzleRuleModel();
		private StageResultModel _stageResult = new StageResultModel();

		/// <summary>
		/// Parent for created blocks and score popups. Falls back to this object when no content
		/// panel is assigned.
		/// </summary>
		private GameObject content
		{
			get
			{
				if (contentPanel != null) return contentPanel.gameObject;
				return gameObject;
			}
		}

		private GameObject foreground
		{
			get
			{
				if (foregroundPanel != null) return foregroundPanel.gameObject;
				return gameObject;
			}
		}

		/// <summary>
		/// Parent for EffectManager. Falls back to this object when effect is unassigned.
		/// </summary>
		private GameObject effectContainer
		{
			get
			{
				if (effect != null) return effect.gameObject;
				return gameObject;
			}
		}

		public PuzzleRuleModel puzzleRule
		{
			get { return _puzzleRule; }
		}

		public StageResultModel stageResult
		{
			get { return _stageResult; }
		}

		public List<List<BlockController>> blocks
		{
			get { return PuzzleManager<BlockFactory>.instance.blocks; }
		}

		public bool isAuto
		{
			get { return _isAuto; }
			set { _isAuto = value; }
		}

		/// <summary>
		/// Forwards to the MainLogic, which exists only after Init.
		/// </summary>
		public SubLogic subLogic
		{
			get { return _mainLogic.subLogic; }
		}

		public ChainLogic chainLogic
		{
			get { return _mainLogic.chainLogic; }
		}

		void Awake()
		{
		}

		void Start()
		{
		}

		/// <summary>
		/// The managers receive the rule before CreateBlocks builds the grid under content, with
		/// this controller as the block delegate. MainLogic is created after the blocks exist, and
		/// its match and reset callbacks go to OnMatchComplete and OnReset.
		/// </summary>
		public void Init(PuzzleRuleModel puzzleRule, StageResultModel stageResult)
		{
			if (_initialized) return;
			_initialized = true;

			_puzzleRule = puzzleRule;
			_stageResult = stageResult;
			_autoWait = _puzzleRule.autoWait;

			PuzzleManager<BlockFactory>.instance.Init(_puzzleRule);
			PuzzleManager<MatchChecker>.instance.Init(_puzzleRule);
			PuzzleManager<MatchFactory>.instance.Init(_puzzleRule);
			PuzzleManager<SoundManager>.instance.Init(_puzzleRule);
			PuzzleManager<EffectManager>.instance.Init(_puzzleRule);
			PuzzleManager<EffectManager>.instance.parent = effectContainer.transform;

			PuzzleManager<BlockFactory>.instance.CreateBlocks(content, this);
			PuzzleManager<BlockFactory>.instance.InitializeBlocks(true);

			_mainLogic = new MainLogic(_puzzleRule);
			_mainLogic.matchedAction = OnMatchComplete;
			_mainLogic.resetAction = OnReset;

			_timer = PuzzleTimer.Create(_puzzleRule);
			// The controller subscribes before the view. On each timer event it therefore copies
			// combo, state and energy values into the shared models before the view's handler
			// reads them.
			_timer.timerAction += OnPuzzleEvent;

			// Falls back to a MainViewController on the same object. Without one, the view is
			// neither initialized nor subscribed to timer events.
			if (mainViewController == null) mainViewController = GetComponent<MainViewController>();
			if (mainViewController != null)
			{
				mainViewController.Init(_puzzleRule, _stageResult, _timer);
				_timer.timerAction += mainViewController.OnPuzzleEvent;
			}

			PuzzleManager<MatchScoreManager>.instance.Init(_puzzleRule);
			PuzzleManager<EffectFactory>.instance.Init(_puzzleRule);
			PuzzleManager<EffectFactory>.instance.PreEnqueueEffect();
		}

		void Update()
		{
			if (!_initialized) return;

			// The timer ticks every frame after Init, whatever _isPlaying is. The view refreshes
			// only while the timer reports running.
			_timer.Update();
			if (_timer.isRunning) mainViewController.UpdateView(_timer);
		}

		void LateUpdate()
		{
			if (!_initialized || !_isPlaying) return;

			// Matching and block updates run only on frames divisible by frameCut. With frameCut 3
			// they run on frames 0, 3, 6 and so on, while generation below runs every frame.
			if (Time.frameCount % _puzzleRule.frameCut == 0)
			{
				if (_matchEnabled) _mainLogic.Match();
				_mainLogic.UpdateBlocks();
			}

			_mainLogic.GenerateBlocks();

			// Target-block handling and energy drink setup stop once the last bonus begins.
			if (!_puzzleRule.isLastBonus)
			{
				_mainLogic.ExecuteTargetBlock();
				_mainLogic.SetupEnergyDrink();
			}
		}

		/// <summary>
		/// Mirrors timer events into the rule and result models and starts the timed flows.
		/// PuzzleEnd starts LastBonus, StateExtend starts PuzzleExtendReady, and HintEnd shows a
		/// hint.
		/// </summary>
		public void OnPuzzleEvent(PuzzleTimer timer, PuzzleTimer.Event puzzleEvent)
		{
			switch (puzzleEvent)
			{
				case PuzzleTimer.Event.PuzzleStart:
					break;
				case PuzzleTimer.Event.PuzzleEnd:
					StartCoroutine(LastBonus());
					break;
				case PuzzleTimer.Event.FeverStart:
					_puzzleRule.isFeverTime = true;
					break;
				case PuzzleTimer.Event.FeverEnd:
					_puzzleRule.isFeverTime = false;
					break;
				case PuzzleTimer.Event.HintStart:
					break;
				case PuzzleTimer.Event.HintEnd:
					_mainLogic.extraLogic.ShowHint();
					break;
				case PuzzleTimer.Event.ComboStart:
				case PuzzleTimer.Event.ComboUpdate:
				case PuzzleTimer.Event.ComboEnd:
					_stageResult.currentCombo = timer.currentCombo;
					break;
				case PuzzleTimer.Event.StateExtend:
					StartCoroutine(PuzzleExtendReady());
					break;
				case PuzzleTimer.Event.StateStart:
				case PuzzleTimer.Event.StateChange:
				case PuzzleTimer.Event.StateEnd:
					_puzzleRule.currentState = timer.currentState;
					break;
				case PuzzleTimer.Event.DrinkUpdate:
					_stageResult.currentEnergy = timer.currentEnergy;
					_stageResult.currentEnergyValue = timer.currentEnergyValue;
					break;
				case PuzzleTimer.Event.DrinkFull:
					_puzzleRule.drinkStack++;
					break;
			}
		}

		#region auto match
		/// <summary>
		/// Stops the previous auto routine before starting a new one.
		/// </summary>
		public void StartAutoMatch(float wait = 0f)
		{
			_isAuto = true;
			if (_autoRoutine != null) StopCoroutine(_autoRoutine);
			_autoRoutine = StartCoroutine(AutoMatchEnumerator(wait));
		}

		public void StopAutoMatch()
		{
			_isAuto = false;
			if (_autoRoutine != null) StopCoroutine(_autoRoutine);
		}

		/// <summary>
		/// With a wait of zero or less, it polls every frame. It calls AutoMatch only when the
		/// count of Wait blocks equals blockNum, that is, when the whole board is waiting. With a
		/// positive wait, it calls AutoMatch every wait seconds regardless. The loop ends at its
		/// next check after _isAuto is cleared, as Pause does.
		/// </summary>
		private IEnumerator AutoMatchEnumerator(float wait = 0f)
		{
			while (_isAuto)
			{
				if (wait <= 0f)
				{
					var waitCount = PuzzleManager<BlockFactory>.instance.GetBlocksWithState(BlockState.Wait).Count;
					if (waitCount == _puzzleRule.blockNum) _mainLogic.AutoMatch();
					yield return 0;
				}
				else
				{
					_mainLogic.AutoMatch();
					yield return new WaitForSeconds(wait);
				}
			}
		}
		#endregion

		#region puzzle flow
		/// <summary>
		/// Resets the grid, optionally seeds item blocks and plays the show animations alongside
		/// the view's intro. Only after that intro completes does it start the timer and enable
		/// matching and input.
		/// </summary>
		public IEnumerator PuzzleStart()
		{
			if (!_initialized) Init(_puzzleRule, _stageResult);

			PuzzleManager<BlockFactory>.instance.InitializeBlocks(true);

			if (_puzzleRule.presetItem)
			{
				// A pick that already has a type undoes the increment and retries. The loop
				// therefore finishes only after presetItemNum blocks of type None become items.
				// With presetItemNum 3 and one rejected pick, four picks are made.
				for (int i = 0; i < _puzzleRule.presetItemNum; i++)
				{
					var block = PuzzleManager<BlockFactory>.instance.GetRandomBlock();
					if (block.type != BlockType.None)
					{
						i--;
						continue;
					}

					PuzzleManager<BlockFactory>.instance.SetupBlock(block, BlockType.Item);
					// Rarity is set after SetupBlock so the sprite name is looked up for
					// SuperRare.
					block.rarity = ItemRarity.SuperRare;
					block.SetOptionSprite(BlockTypeExtension.GetItemSpriteName(block.type, block.rarity));
				}
			}

			// Each block's show animation is inserted at time zero, so all play together after a
			// 0.1 second delay. The sequence is not awaited; the view's intro coroutine is.
			var sequence = DOTween.Sequence();
			for (int x = 0; x < _puzzleRule.blockNumX; x++)
			{
				for (int y = 0; y < _puzzleRule.blockNumY; y++)
				{
					var block = PuzzleManager<BlockFactory>.instance.GetBlock(x, y);
					sequence.Insert(0f, block.ShowAnimation(null));
				}
			}
			sequence.SetDelay(0.1f);
			sequence.Play();

			yield return StartCoroutine(mainViewController.PuzzleStart());

			_timer.Start();

			if (_puzzleRule.isAutoPlay) StartAutoMatch(_autoWait);

			_isPlaying = true;
			_matchEnabled = true;
			_swipeEnabled = true;

			ResetHint();
		}

		/// <summary>
		/// Freezes input, matching and the timer, then plays the time-up view. It offers an
		/// extension only when the rule allows one and the board still holds an Item block;
		/// otherwise it goes straight to LastBonus.
		/// </summary>
		public IEnumerator PuzzleExtendReady()
		{
			StopAutoMatch();

			_matchEnabled = false;
			_swipeEnabled = false;
			_timer.Pause();

			ResetHint();

			yield return StartCoroutine(mainViewController.TimeUp());

			if (_puzzleRule.extendEnabled && PuzzleManager<BlockFactory>.instance.ContainsBlockWithType(BlockType.Item))
			{
				if (puzzleExtendAction != null) puzzleExtendAction();
			}
			else
			{
				StartCoroutine(LastBonus());
			}
		}

		/// <summary>
		/// Setting isExtendTime makes the view switch to the extend countdown. ExtraState and
		/// Resume restart the timer before play and input are enabled again.
		/// </summary>
		public IEnumerator PuzzleExtend()
		{
			yield return StartCoroutine(mainViewController.StateExtend());

			_puzzleRule.isExtendTime = true;
			_timer.ExtraState();
			_timer.Resume();

			_isPlaying = true;
			_matchEnabled = true;
			_swipeEnabled = true;

			ResetHint();

			if (_puzzleRule.isAutoPlay) StartAutoMatch(_autoWait);
		}

		/// <summary>
		/// Leaves _isPlaying set, so LateUpdate keeps updating and generating blocks while matching
		/// and input stay off. The view's end coroutine is started but not awaited before
		/// puzzleEndAction runs.
		/// </summary>
		public void PuzzleEnd()
		{
			StopAutoMatch();

			_isPlaying = true;
			_matchEnabled = false;
			_swipeEnabled = false;
			_timer.Pause();

			ResetHint();

			StartCoroutine(mainViewController.PuzzleEnd());

			if (puzzleEndAction != null) puzzleEndAction();
		}

		/// <summary>
		/// Runs at most once because isLastBonus is checked and then set, although both the
		/// PuzzleEnd event and PuzzleExtendReady can start it. Swiping is disabled but matching
		/// stays on. After the view's animation, each MainLogic.LastBonus pass is awaited until no
		/// block of the last-bonus types remains, and then PuzzleEnd runs.
		/// </summary>
		public IEnumerator LastBonus()
		{
			if (_puzzleRule.isLastBonus) yield break;

			_puzzleRule.isLastBonus = true;
			_puzzleRule.isFeverTime = false;

			StopAutoMatch();

			_timer.SetEnabledFeverTimer(false);
			_timer.SetEnabledCountDown(false);
			_timer.Resume();

			_isPlaying = true;
			_matchEnabled = true;
			_swipeEnabled = false;

			ResetHint();

			yield return StartCoroutine(mainViewController.LastBonus());

			var types = _mainLogic.GetLastBonusTypes();
			while (PuzzleManager<BlockFactory>.instance.GetBlocksWithTypes(types).Count > 0)
			{
				yield return StartCoroutine(_mainLogic.LastBonus());
			}

			PuzzleEnd();
		}
		#endregion

		#region BlockControllerDelegate
		/// <summary>
		/// Only Drink blocks with state None trigger their effect. Any tap that passes the gate
		/// also restarts the hint.
		/// </summary>
		public void OnTapped(BlockController block)
		{
			if (!_swipeEnabled || _puzzleRule.isLastBonus) return;

			if (block.type == BlockType.Drink && block.state == BlockState.None)
			{
				_mainLogic.ExecuteBlockEffect(block);
			}

			ResetHint();
		}

		public void OnLongTapped(BlockController block)
		{
		}

		public void OnSwiped(BlockController block, Direction direction)
		{
			if (block == null || !_swipeEnabled || _puzzleRule.isLastBonus) return;

			// GetPosition gives the neighbour in the swipe direction. When GetBlock returns null,
			// no swap happens, but the hint still resets.
			var position = block.GetPosition(direction);
			var target = PuzzleManager<BlockFactory>.instance.GetBlock((int)position.x, (int)position.y);
			if (target != null) _mainLogic.SwipeBlock(block, target);

			ResetHint();
		}

		public void OnMatched(BlockController block)
		{
		}

		public void OnFallen(BlockController block)
		{
			PuzzleManager<SoundManager>.instance.PlaySE(SEType.Fall, 1, false, 0.1f);
		}
		#endregion

		#region menu
		public void Gitai()
		{
			var gitai = Game.Manager.UserDataManager.instance.gitai;
			Game.Manager.UserDataManager.instance.UpdateGitai(!gitai);
		}

		/// <summary>
		/// Blocks UI input, stops play and freezes all tweens, then pushes a WorkRetire dialog.
		/// Confirm leads to Stop and cancel to Resume, and the dialog pops in both cases. Clearing
		/// _isAuto lets the auto routine's loop end at its next check.
		/// </summary>
		public void Pause()
		{
			UICameraSet.EnableUI(false);

			_isPlaying = false;
			_isAuto = false;
			_timer.Pause();
			DOTween.PauseAll();

			Singleton<DialogStack>.instance.Push(DialogContentType.WorkRetire)
				.OnConfirmEvent(Stop)
				.OnCancelEvent(Resume)
				.OnConfirmPop()
				.OnCancelPop();
		}

		/// <summary>
		/// Restarts auto play only when the rule asks for it and the last bonus has not begun.
		/// </summary>
		public void Resume()
		{
			UICameraSet.EnableUI(true);

			_isPlaying = true;
			_timer.Resume();
			DOTween.PlayAll();

			if (_puzzleRule.isAutoPlay && !_puzzleRule.isLastBonus) StartAutoMatch(_autoWait);
		}

		/// <summary>
		/// Re-enables UI and leaves the rest of the shutdown to puzzleStopAction.
		/// </summary>
		public void Stop()
		{
			UICameraSet.EnableUI(true);

			if (puzzleStopAction != null) puzzleStopAction();
		}
		#endregion

		/// <summary>
		/// Every match adds its item blocks and block count to the result. Energy and the chibi
		/// effect are skipped during the last bonus. Fever matches stop after the counting, with no
		/// combo, score, sound, log or match count.
		/// </summary>
		private void OnMatchComplete(MatchModel match)
		{
			if (!_puzzleRule.isLastBonus)
			{
				_timer.GainEnergyDrink(match.blockCount);
				mainViewController.ExecuteEffectBlock(match.mainBlockType);
			}

			_stageResult.AddItemBlocks(match.blocks);
			_stageResult.blockNum += match.blockCount;

			if (match.type == MatchType.Fever) return;

			// The timer's combo feeds CalculateScore, so it must be set on the match first.
			match.combo = _timer.Combo();
			match.score = MatchScoreCalculator.CalculateScore(match, _puzzleRule);

			PuzzleManager<MatchScoreManager>.instance.ShowMatchScoreView(match, content);

			PlayMatchSound(match);

			_stageResult.AddMatchLog(match.MatchLog());
			_stageResult.matchNum++;
			_stageResult.comboNum++;
			_stageResult.totalScore += match.score;

			mainViewController.SetEffectLabel(match.information);

			// Restarts the hint countdown only while the player can swipe.
			if (_swipeEnabled) _timer.StartHint();
		}

		/// <summary>
		/// Shared by MainLogic's reset callback and DebugFunction.
		/// </summary>
		private void OnReset()
		{
			mainViewController.ResetBlocks();
			PuzzleManager<SoundManager>.instance.PlaySE(SEType.Start, 1, false, 0.1f);
		}

		private void PlayMatchSound(MatchModel match)
		{
			PuzzleManager<SoundManager>.instance.PlayMatchSE(match.mainBlockType);

			// Maps the combo that OnPuzzleEvent copied from the timer to a sound. Combo 1 gives
			// SEType value 4, combo 5 gives 8, and combo 9 or more is capped at 12.
			int comboSE = 4 + _stageResult.currentCombo - 1;
			if (comboSE >= 12) comboSE = 12;
			PuzzleManager<SoundManager>.instance.PlaySE((SEType)comboSE, 1, false, 0.1f);

			// Plays one item-get sound per item block, chosen by that block's rarity.
			if (match.ContainsItemBlock())
			{
				var itemBlocks = match.GetItemBlocks();
				for (int i = 0; i < itemBlocks.Count; i++)
				{
					var itemBlock = itemBlocks[i];
					PuzzleManager<SoundManager>.instance.PlayItemGetSE(itemBlock.rarity);
				}
			}
		}

		/// <summary>
		/// Clears any shown hint, then restarts the hint timer when swiping is allowed or stops it
		/// otherwise. The timer's HintEnd event later shows a new hint through OnPuzzleEvent.
		/// </summary>
		private void ResetHint()
		{
			_mainLogic.extraLogic.ResetHint();

			if (_swipeEnabled) _timer.StartHint();
			else _timer.StopHint();
		}

		/// <summary>
		/// Rebuilds the blocks through MainLogic and plays the same view and sound reset as the
		/// reset callback.
		/// </summary>
		public void DebugFunction()
		{
			_mainLogic.ResetBlocks();
			OnReset();
		}
	}
}
