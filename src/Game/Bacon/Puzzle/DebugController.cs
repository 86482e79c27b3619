/*
 * A hidden debug panel for the puzzle scene whose UI handlers and key bindings reach into the
 * MainController, its rule model and the block and effect managers. They force matches, run random
 * swipes, convert blocks to special types and toggle auto play, time scale, frame cut and boost
 * flags. Blocks are reached either through PuzzleManager<BlockFactory>.instance.GetBlock(x, y) or
 * through puzzle.blocks[x][y], both indexed column first. Awake hides the widgets and deactivates
 * this GameObject, so nothing shows until something else activates it. StartCoroutine also needs
 * the GameObject active.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Game.Bacon.Puzzle.Model;
using Game.Bacon;
using Game.Bacon.Puzzle.View;
using Game.Bacon.Puzzle.Common;
using Game.Bacon.Puzzle.Effect;
using Game.Bacon.Puzzle.Block;
using Engine.Platform.Unity.NGUI;

namespace Game.Bacon.Puzzle {
	public class DebugController : MonoBehaviour {
		public MainController puzzle;
		public InteractionView debugButton;
		public UIWidget debugWidget;
		public UIWidget debugLabel;
		public DebugLogView debugLogView;
		public StageController stageController;
		public ChibiTheaterController chibiTheater;

		/// <summary>
		/// One toggle per BoostItem method, with the index equal to the item number minus one.
		/// </summary>
		private bool[] _boostItemFlags = new bool[6];

		#region MonoBehaviour Function

		/// <summary>
		/// Each optional reference is null-checked, so the panel works with any subset of widgets
		/// assigned before the whole object is switched off.
		/// </summary>
		void Awake() {
			if(debugButton != null) debugButton.gameObject.SetActive(false);
			if(debugWidget != null) debugWidget.gameObject.SetActive(false);
			if(debugLabel != null) debugLabel.gameObject.SetActive(false);
			gameObject.SetActive(false);
		}

		void Start() {
		}

		void Update() {
		}

		#endregion

		#region UI Event Handler

		/// <summary>
		/// Flips the widget's own active flag, so repeated taps alternate show and hide; a null
		/// widget makes this a no-op.
		/// </summary>
		public void ShowDebug() {
			if(debugWidget != null)
				debugWidget.gameObject.SetActive(!debugWidget.gameObject.activeSelf);
		}

		/// <summary>
		/// Button callback that ignores the tapped view and only toggles the debug widget.
		/// </summary>
		public void OnLognTapped(Object view) {
			ShowDebug();
		}


		#endregion

		#region Debug Function

		void SwipeBlock(int x, int y) {
			var bc = PuzzleManager<BlockFactory>.instance.GetBlock(x, y);
			if(bc.state == BlockState.Wait) {
				puzzle.OnSwiped(bc, Direction.Left);
			}
		}

		void RandomSwipe(Direction direction = Direction.Left) {
			if(direction == Direction.Left || direction == Direction.All)
				return;
			var i = Random.Range(0, puzzle.puzzleRule.blockNumX);
			var list = puzzle.blocks[i];
			var bc = list[Random.Range(0, list.Count)];
			if(bc.state == BlockState.Wait) {
				puzzle.OnSwiped(bc, direction);
			}
		}

		/// <summary>
		/// Yields once per swipe, so each swipe lands on its own frame; a count of 3 spreads three
		/// swipes over three frames.
		/// </summary>
		IEnumerator RandomSwipeEnumerator(int count = 1) {
			for(var i = 0 ; i < count ; i++) {
				RandomSwipe(RandomDirection());
				yield return 0;
			}
		}

		/// <summary>
		/// Picks uniformly among every declared Direction value, so All can be returned as well as
		/// the concrete directions.
		/// </summary>
		Direction RandomDirection() {
			var values = System.Enum.GetValues(typeof(Direction)) as Direction[];
			var dir = (Direction)(values.GetValue(Random.Range(0, values.Length)));
			return dir;
		}

		/// <summary>
		/// Walks every block column by column. Integer Random.Range(0, 4) yields 0 to 3, so each
		/// block has a 1 in 4 chance. Only blocks in Wait are forced: the state is set to Match
		/// first, then MatchBlock gets a Normal match description naming the block itself.
		/// </summary>
		void MatchBlock() {
			for(var x = 0 ; x < puzzle.puzzleRule.blockNumX ; x++) {
				var list = puzzle.blocks[x];
				for(var i = 0 ; i < list.Count ; i++) {
					if(Random.Range(0, 4) != 0) continue;
					var bc = list[i];
					if(bc.state == BlockState.Wait) {
						bc.SetState(BlockState.Match);
						bc.MatchBlock(new MatchDescription(bc.type, MatchType.Normal, bc));
					}
				}
			}
		}

		/// <summary>
		/// Forces one cell through puzzle.blocks, indexed column then row; both indices must exist
		/// in those lists or the lookup throws.
		/// </summary>
		void MatchBlock(int x, int y) {
			var bc = puzzle.blocks[x][y];
			if(bc.state == BlockState.Wait) {
				bc.SetState(BlockState.Match);
				bc.MatchBlock(new MatchDescription(bc.type, MatchType.Normal, bc));
			}
		}

		/// <summary>
		/// Picks a random Normal block in Wait and lets subLogic turn it into a Drink block; the
		/// Character, Bomb and CrossBomb generators without coordinates follow the same pattern.
		/// </summary>
		public void GenerateEnergyDrink() {
			var bc = PuzzleManager<BlockFactory>.instance.GetRandomBlock(Type.BlockType.Normal, BlockState.Wait);
			puzzle.subLogic.ChangeBlock(bc, Type.BlockType.Drink);
		}

		public void GenerateCharacterBlock() {
			var bc = PuzzleManager<BlockFactory>.instance.GetRandomBlock(Type.BlockType.Normal, BlockState.Wait);
			puzzle.subLogic.ChangeBlock(bc, Type.BlockType.Character);
		}

		public void GenerateBombBlock() {
			var bc = PuzzleManager<BlockFactory>.instance.GetRandomBlock(Type.BlockType.Normal, BlockState.Wait);
			puzzle.subLogic.ChangeBlock(bc, Type.BlockType.Bomb);
		}

		/// <summary>
		/// Unlike the random overload, converts whatever block sits at the cell, whatever its type
		/// or state.
		/// </summary>
		public void GenerateBombBlock(int x, int y) {
			var bc = PuzzleManager<BlockFactory>.instance.GetBlock(x, y);
			puzzle.subLogic.ChangeBlock(bc, Type.BlockType.Bomb);
		}

		public void GenerateCrossBombBlock() {
			var bc = PuzzleManager<BlockFactory>.instance.GetRandomBlock(Type.BlockType.Normal, BlockState.Wait);
			puzzle.subLogic.ChangeBlock(bc, Type.BlockType.CrossBomb);
		}

		public void GenerateCrossBombBlock(int x, int y) {
			var bc = PuzzleManager<BlockFactory>.instance.GetBlock(x, y);
			puzzle.subLogic.ChangeBlock(bc, Type.BlockType.CrossBomb);
		}

		public void ResetBlocks(bool flag) {
			PuzzleManager<BlockFactory>.instance.showDebugInfo = !PuzzleManager<BlockFactory>.instance.showDebugInfo;
			for(var x = 0 ; x < puzzle.puzzleRule.blockNumX ; x++) {
				for(var y = 0 ; y < puzzle.puzzleRule.blockNumY ; y++) {
					var bc = PuzzleManager<BlockFactory>.instance.GetBlock(x, y);
					bc.SetTransparent(flag);
					bc.SetState(BlockState.Wait);
				}
			}
		}

		/// <summary>
		/// Sets Unity's global Time.timeScale, which scales Time.deltaTime for the whole game; 0.05
		/// runs at one twentieth speed.
		/// </summary>
		public void ChangeTimeScale(float scale) {
			Time.timeScale = scale;
		}

		public void PuzzleStart() {
			puzzle.PuzzleStart();
		}

		public void RandomMatch() {
			MatchBlock();
		}

		/// <summary>
		/// Three swipes over three frames through the coroutine; RandomSwipe10 does the same with
		/// ten.
		/// </summary>
		public void RandomSwipe3() {
			StartCoroutine(RandomSwipeEnumerator(3));
		}

		public void RandomSwipe10() {
			StartCoroutine(RandomSwipeEnumerator(10));
		}

		/// <summary>
		/// Stops a running auto match, otherwise starts one with 2f. AutoNormal, AutoFast and
		/// AutoVeryFast differ only in the value passed (1f, 0.7f, 0.5f), and any of them stops a
		/// run started by another.
		/// </summary>
		public void Auto() {
			if(puzzle.isAuto) {
				puzzle.StopAutoMatch();
			} else {
				puzzle.StartAutoMatch(2f);
			}
		}

		public void AutoNormal() {
			if(puzzle.isAuto) {
				puzzle.StopAutoMatch();
			} else {
				puzzle.StartAutoMatch(1f);
			}
		}

		public void AutoFast() {
			if(puzzle.isAuto) {
				puzzle.StopAutoMatch();
			} else {
				puzzle.StartAutoMatch(0.7f);
			}
		}

		public void AutoVeryFast() {
			if(puzzle.isAuto) {
				puzzle.StopAutoMatch();
			} else {
				puzzle.StartAutoMatch(0.5f);
			}
		}

		public void SpeedNormal() {
			ChangeTimeScale(1f);
		}

		public void SpeedSlow() {
			ChangeTimeScale(0.5f);
		}

		public void SpeedVerySlow() {
			ChangeTimeScale(0.25f);
		}

		public void SpeedSuperSlow() {
			ChangeTimeScale(0.05f);
		}

		/// <summary>
		/// The factory's debug-info flag and the label's visibility are flipped independently, so
		/// they stay in step only if they started in step.
		/// </summary>
		public void ShowLabels() {
			PuzzleManager<BlockFactory>.instance.showDebugInfo = !PuzzleManager<BlockFactory>.instance.showDebugInfo;
			if(debugLabel != null)
				debugLabel.gameObject.SetActive(!debugLabel.gameObject.activeSelf);
		}

		/// <summary>
		/// A plain toggle on the rule model; the CheckFrameCut methods likewise overwrite frameCut
		/// with a fixed value.
		/// </summary>
		public void FeverTime() {
			puzzle.puzzleRule.isFeverTime = !puzzle.puzzleRule.isFeverTime;
		}

		public void CheckFrameCut1() {
			puzzle.puzzleRule.frameCut = 1;
		}

		public void CheckFrameCut2() {
			puzzle.puzzleRule.frameCut = 2;
		}

		public void CheckFrameCut3() {
			puzzle.puzzleRule.frameCut = 3;
		}

		public void CheckFrameCut10() {
			puzzle.puzzleRule.frameCut = 10;
		}

		/// <summary>
		/// Flips EffectManager's single active flag.
		/// </summary>
		public void ToggleEffect() {
			PuzzleManager<EffectManager>.instance.active = !PuzzleManager<EffectManager>.instance.active;
		}

		/// <summary>
		/// ToggleFrame and ToggleChibi flip their object's active flag and do nothing when the
		/// reference is unassigned.
		/// </summary>
		public void ToggleFrame() {
			if(stageController != null)
				stageController.gameObject.SetActive(!stageController.gameObject.activeSelf);

		}

		public void ToggleChibi() {
			if(chibiTheater != null)
				chibiTheater.gameObject.SetActive(!chibiTheater.gameObject.activeSelf);

		}

		/// <summary>
		/// Flips entry 0 and copies the new value to isDropRateUp, so a second call restores false.
		/// </summary>
		public void BoostItem1() {
			_boostItemFlags[0] = !_boostItemFlags[0];
			puzzle.puzzleRule.isDropRateUp = _boostItemFlags[0];
		}
		public void BoostItem2() {
			_boostItemFlags[1] = !_boostItemFlags[1];
			puzzle.puzzleRule.isRareRateUp = _boostItemFlags[1];
		}
		public void BoostItem3() {
			_boostItemFlags[2] = !_boostItemFlags[2];
			puzzle.puzzleRule.isTimeBonus = _boostItemFlags[2];
		}
		public void BoostItem4() {
			_boostItemFlags[3] = !_boostItemFlags[3];
			puzzle.puzzleRule.typeNum = puzzle.puzzleRule.taskCutNum;
		}
		public void BoostItem5() {
			_boostItemFlags[4] = !_boostItemFlags[4];
			puzzle.puzzleRule.presetItem = _boostItemFlags[4];
		}
		public void BoostItem6() {
			_boostItemFlags[5] = !_boostItemFlags[5];
			puzzle.puzzleRule.isAutoPlay = _boostItemFlags[5];
		}

		#endregion

		#region Check Key

		/// <summary>
		/// GetKeyDown is true only on the frame a key goes down, and several keys can fire in the
		/// same call. Space re-initialises the puzzle with its current rule and stage result.
		/// </summary>
		void CheckKey() {
			if(Input.GetKeyDown(KeyCode.Space)) {
				puzzle.Init(puzzle.puzzleRule, puzzle.stageResult);
			}
			if(Input.GetKeyDown(KeyCode.L)) {
			}
			if(Input.GetKeyDown(KeyCode.A)) {
				Auto();
			}
			if(Input.GetKeyDown(KeyCode.D)) {
				GenerateEnergyDrink();
			}
			if(Input.GetKeyDown(KeyCode.B)) {
				GenerateBombBlock();
			}
			if(Input.GetKeyDown(KeyCode.C)) {
				GenerateCrossBombBlock();
			}
			if(Input.GetKeyDown(KeyCode.T)) {
				GenerateCharacterBlock();
			}
			if(Input.GetKeyDown(KeyCode.R)) {
				ResetBlocks(false);
			}
			if(Input.GetKeyDown(KeyCode.E)) {
				puzzle.PuzzleEnd();
			}
			if(Input.GetKeyDown(KeyCode.Q)) {
				puzzle.Pause();
			}
			if(Input.GetKeyDown(KeyCode.I)) {
				ShowLabels();
			}
			if(Input.GetKeyDown(KeyCode.M)) {
				MatchBlock();
			}
			if(Input.GetKeyDown(KeyCode.S)) {
				StartCoroutine(RandomSwipeEnumerator(5));
			}
			// Holding left Shift switches the digit keys from speed and preset matches to forcing
			// a match at column 0, rows 0 to 6.
			if(Input.GetKey(KeyCode.LeftShift)) {
				if(Input.GetKeyDown(KeyCode.Alpha0)) { MatchBlock(0, 0); }
				if(Input.GetKeyDown(KeyCode.Alpha1)) { MatchBlock(0, 1); }
				if(Input.GetKeyDown(KeyCode.Alpha2)) { MatchBlock(0, 2); }
				if(Input.GetKeyDown(KeyCode.Alpha3)) { MatchBlock(0, 3); }
				if(Input.GetKeyDown(KeyCode.Alpha4)) { MatchBlock(0, 4); }
				if(Input.GetKeyDown(KeyCode.Alpha5)) { MatchBlock(0, 5); }
				if(Input.GetKeyDown(KeyCode.Alpha6)) { MatchBlock(0, 6); }
			} else {
				if(Input.GetKeyDown(KeyCode.Alpha0)) {
					SpeedSuperSlow();
				}
				if(Input.GetKeyDown(KeyCode.Alpha1)) {
					// Forces row 6 in columns 2, 3 and 4, a horizontal line of three; Alpha2 does
					// the same on row 4.
					MatchBlock(2, 6);
					MatchBlock(3, 6);
					MatchBlock(4, 6);
				}
				if(Input.GetKeyDown(KeyCode.Alpha2)) {
					MatchBlock(2, 4);
					MatchBlock(3, 4);
					MatchBlock(4, 4);
				}
				if(Input.GetKeyDown(KeyCode.Alpha3)) {
				}
				if(Input.GetKeyDown(KeyCode.Alpha4)) {
				}
				if(Input.GetKeyDown(KeyCode.Alpha5)) {
				}
				if(Input.GetKeyDown(KeyCode.Alpha6)) {
				}
			}
		}

		#endregion
	}
}
