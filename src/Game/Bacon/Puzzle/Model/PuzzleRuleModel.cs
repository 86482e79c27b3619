using UnityEngine;
using System;
using System.Collections.Generic;
using Game.Bacon.Puzzle.Common;
namespace Game.Bacon.Puzzle.Model
{
	#region ItemReiryoku
	// データ構造
	#endregion
	
	[Serializable]
	public class PuzzleRuleModel
	{
		StageStateModel _currentState = new StageStateModel ();

		/// <summary>
		/// ブロック生成確率が異なる時系列中の現在状態
		/// </summary>
		/// <value>The state of the current.</value>
		public StageStateModel currentState {
			get {
				return _currentState;
			}
			set {
				_currentState = value;
			}
		}

		#region Data

		/// <summary>
		/// ブロック生成確率が異なる時系列を格納
		/// </summary>
		public List<StageStateModel> stageInfo;
		/// <summary>
		/// 延長状態
		/// </summary>
		public StageStateModel extraState;
		/// <summary>
		/// ドリンクボーナス状態
		/// </summary>
		public StageStateModel boostState;
		/// <summary>
		/// マッチタイプごとの得点
		/// </summary>
		public List<MatchScoreModel> matchScore;
		/// <summary>
		/// ランク表
		/// </summary>
		public List<RankTableModel> rankTable;

		/// <summary>
		/// アイテムレア度の確率
		/// </summary>
		public List<DropItemRarityModel>		dropItemRarity;
		/// <summary>
		/// アイテムレア度アップ中のアイテムレア度の確率
		/// </summary>
		public List<DropItemRarityModel>		boostDropItemRarity;


		/// <summary>
		/// アイテムドロップ率
		/// </summary>
		public int dropItemRate {
			// While the drop rate is raised, dropRateUp is added on top of the rate of the current
			// stage state. With the defaults, 20 becomes 170.
			get {
				if (isDropRateUp) {
					return _currentState.dropItemRate + dropRateUp;
				} else {
					return _currentState.dropItemRate;
				}
			}
			set {
				// The setter writes into the current state object, so it changes that shared
				// StageStateModel.
				_currentState.dropItemRate = value;
			}
		}
		/// <summary>
		/// フィールドのX軸の数
		/// </summary>
		public int blockNumX = 7;
		/// <summary>
		/// フィールドのY軸の数
		/// </summary>
		public int blockNumY = 7;
		/// <summary>
		/// ブロックの大きさ
		/// </summary>
		public int blockSize = 85;
		/// <summary>
		/// ブロックの種類
		/// </summary>
		public int typeNum = 6;
		/// <summary>
		/// マッチに必要なブロック数
		/// </summary>
		public int matchNum = 3;

		/// <summary>
		/// 制限時間
		/// </summary>
		public float timeLimit = 60f;
		/// <summary>
		/// コンボ判定時間
		/// </summary>
		public float comboTime = 2f;
		/// <summary>
		/// フィーバータイム
		/// </summary>
		public float feverTime = 5f;
		/// <summary>
		/// カウントダウン時間
		/// </summary>
		public float countDownTime = 5f;

		/// <summary>
		/// フィーバータイムに突入するために必要なコンボ数
		/// </summary>
		public int feverComboCount = 5;

		/// <summary>
		/// ゲージMAX値
		/// </summary>
		public int energyMax = 60;

		/// <summary>
		/// ターゲットドロップ率
		/// </summary>
		public int targetDropRate = 7;

		/// <summary>
		/// 延長要求時に消費するケージ量
		/// </summary>
		public int extendCost = 3;

		/// <summary>
		/// プリセットアイテムの数
		/// </summary>
		public int presetItemNum = 2;
		/// <summary>
		/// プリセットアイテム有無
		/// </summary>
		public bool presetItem = false;
		/// <summary>
		/// タスク消去時に消えるブロック
		/// </summary>
		public int taskCutNum = 5;
		/// <summary>
		/// ターゲットエフェクトの発生情報を格納
		/// </summary>
		public List<TargetEffectModel>			targetEffects;

		/// <summary>
		/// ドロップする率がアップするか
		/// </summary>
		public bool isDropRateUp = false;
		/// <summary>
		/// ドロップするアイテムのレア度上昇中か
		/// </summary>
		public bool isRareRateUp = false;
		/// <summary>
		/// ドロップ率がアップ中のときドロップ量をいくら上げるか
		/// </summary>
		public int dropRateUp = 150;
		/// <summary>
		/// ドリンクのストック数
		/// </summary>
		public int drinkStack = 0;

		/// <summary>
		/// 残り時間の時間加算
		/// </summary>
		public bool isTimeBonus = false;

		/// <summary>
		/// 最後のブロックを消したときの時間ボーナス有効可否状態
		/// </summary>
		public bool isLastBonus = false;

		/// <summary>
		/// フィーバータイム中か
		/// </summary>
		public bool isFeverTime = false;

		/// <summary>
		/// タイム延長中かどうか
		/// </summary>
		public bool isExtendTime = false;

		/// <summary>
		/// タイム延長可能かどうか
		/// </summary>
		public bool extendEnabled = false;

		/// <summary>
		/// オートプレイフラグ
		/// </summary>
		public bool isAutoPlay = false;
		/// <summary>
		/// オートプレイまでの待ち時間
		/// </summary>
		public float autoWait = 2f;
		/// <summary>
		/// 攻略対象のキャラクターID
		/// </summary>
		public string targetCharaId = "2";

		/// <summary>
		/// 詰みのリセット回数
		/// </summary>
		public int resetTryCount = 20;

		/// <summary>
		/// マッチエフェクトの重複発生を回避するための回数
		/// </summary>
		public int frameCut = 1;



		#endregion

		#region GetData

		/// <summary>
		/// ブロック数
		/// </summary>
		public int blockNum {
			get {
				return blockNumX * blockNumY;
			}
		}

		/// <summary>
		/// マッチタイプから得点情報を取得
		/// </summary>
		/// <returns>The match score.</returns>
		/// <param name="type">Type.</param>
		public MatchScoreModel GetMatchScore (MatchType type)
		{
			if (matchScore == null)
				return null;
			for (int i = 0; i < matchScore.Count; i++) {
				MatchScoreModel model = matchScore [i];
				if (model.id == (int)type) {
					return model;
				}
			}
			return null;
		}

		/// <summary>
		/// アイテムのレア度を取得
		/// </summary>
		/// <returns>The item rarity.</returns>
		public ItemRarity GetItemRarity ()
		{
			// Draws from 0 to 9999 and walks the cumulative rates. For example, rates 7000 and
			// 2500 mean a draw of 8000 falls in the second band. If the draw is past the total,
			// the result is Normal.
			var randomValue = UnityEngine.Random.Range (0, 10000);
			var targetNum = 0;
			var rarityList = (isRareRateUp == true) ? boostDropItemRarity : dropItemRarity;
			for (int i = 0; i < rarityList.Count; i++) {
				var rarityModel = rarityList [i];
				targetNum += rarityModel.rate;
				if (randomValue < targetNum) {
					return rarityModel.rarity;
				}
			}
			return ItemRarity.Normal;
		}

		/// <summary>
		/// ステージ状態リストを取得
		/// </summary>
		/// <returns>The state list.</returns>
		public List<StageStateModel> GetStateList ()
		{
			// Adds to the stageInfo list itself when that list is set, so repeated calls keep
			// adding the same states to it.
			var basicStateList = BaseStateList ();

			if (isTimeBonus) {
				var boostState = BoostState ();
				// Each call with isTimeBonus set lengthens timeLimit again, so call this only once
				// per game.
				timeLimit += boostState.second;
				basicStateList.Add (boostState);
			}
			// The overtime state always comes last in the list.
			basicStateList.Add (ExtraState ());
			return basicStateList;
		}

		/// <summary>
		/// 基本ルール時のステージリストを取得
		/// </summary>
		/// <returns>The state list.</returns>
		public List<StageStateModel> BaseStateList ()
		{
			if (stageInfo != null) {
				return stageInfo;
			}
			// Defaults used when no stageInfo is set: three 20 s phases whose drop rates rise from
			// 20 to 25 to 45.
			StageStateModel morningState = new StageStateModel ();
			morningState.name = "Morning";
			morningState.dropItemRate = 20;
			morningState.second = 20f;

			StageStateModel noonState = new StageStateModel ();
			noonState.name = "Noon";
			noonState.dropItemRate = 25;
			noonState.second = 20f;

			StageStateModel nightState = new StageStateModel ();
			nightState.name = "Night";
			nightState.dropItemRate = 45;
			nightState.second = 20f;


			List<StageStateModel> basicStateList = new List<StageStateModel> ();
			basicStateList.Add (morningState);
			basicStateList.Add (noonState);
			basicStateList.Add (nightState);
			return basicStateList;
		}

		/// <summary>
		/// ドリンク取得時のステージ状態を取得
		/// </summary>
		/// <returns>The state.</returns>
		StageStateModel BoostState ()
		{
			if (boostState != null) {
				return boostState;
			}
			StageStateModel state = new StageStateModel ();
			state.name = "Boost";
			state.dropItemRate = 45;
			state.second = 15f;
			state.extend = false;
			return state;
		}

		/// <summary>
		/// 延長時のステージ状態を取得
		/// </summary>
		/// <returns>The state.</returns>
		StageStateModel ExtraState ()
		{
			if (extraState != null) {
				return extraState;
			}
			// The default overtime state, the only one with extend set to true.
			StageStateModel state = new StageStateModel () {
				name = "Overtime",
				dropItemRate = 70,
				second = 15f,
				extend = true
			};
			return state;
		}
		#endregion

	}
}
