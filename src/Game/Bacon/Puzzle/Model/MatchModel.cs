using UnityEngine;
using System.Collections.Generic;
using Game.Bacon.Puzzle.Block;
using Game.Bacon.Puzzle.Type;
using Game.Bacon.Puzzle.Common;
using Game.Bacon.Puzzle.Utility;
namespace Game.Bacon.Puzzle.Model
{
	#region ItemReiryoku
	// マッチ判定と消去のロジック
	#endregion
	public class MatchModel
	{

		private List<BlockController> _blocks;
		private int _score;
		private int _x;
		private int _y;
		private int _combo;
		private MatchType _type;
		private string _information;
	
		/// <summary>
		/// A single-block match; x and y stay 0 when the block is null, though the null is still
		/// added to the list.
		/// </summary>
		public MatchModel (BlockController block, int combo = 1)
		{
			_blocks = new List<BlockController> ();
			_blocks.Add (block);
			if (block != null) {
				_x = block.x;
				_y = block.y;
			}
			_combo = combo;
			UpdateModel ();
		}

		public MatchModel (List<BlockController> blocks, int x, int y, int combo = 1)
		{
			// The list is kept by reference, so later changes made by the caller show up here.
			_blocks = blocks;
			_x = x;
			_y = y;
			_combo = combo;
			UpdateModel ();
		}

		/// <summary>
		/// マッチログデータ生成
		/// </summary>
		/// <returns>The log.</returns>
		public MatchLogModel MatchLog ()
		{
			var log = new MatchLogModel ();
			// The id is the numeric MatchType value, e.g. a type with value 2 becomes "2".
			log.matchScoreId = ((int)type).ToString ();
			// Only Special matches report their block count; every other type counts as one
			// removal.
			if (type == MatchType.Special) {
				log.remove = blockCount;
			} else {
				log.remove = 1;
			}
			log.combo = _combo;
			log.score = _score;

			return log;
		}

		/// <summary>
		/// モデル更新
		/// </summary>
		void UpdateModel ()
		{
			// Size decides the type: 5 or more is CrossBomb, 4 is Bomb, anything smaller is
			// Normal. Any type set from outside is overwritten on the next call.
			if (_blocks.Count >= 5) {
				_type = MatchType.CrossBomb;
			} else if (_blocks.Count >= 4) {
				_type = MatchType.Bomb;
			} else {
				_type = MatchType.Normal;
			}
		}

		/// <summary>
		/// マッチしたブロックの状態を設定
		/// </summary>
		/// <param name="state">State.</param>
		public void UpdateState (BlockState state)
		{
			// The description is built once before the loop, so every block sees the same main
			// block and type.
			var description = new MatchDescription (mainBlockType, type, MainBlock ());
			for (int i = 0; i < _blocks.Count; i++) {
				var block = _blocks [i];
				if (block.state != BlockState.Match) {
					block.SetState (state);
				}
				block.MatchBlock (description);
			}
		}

		/// <summary>
		/// マッチしたブロックの状態を設定 (範囲指定)
		/// </summary>
		/// <param name="state">State.</param>
		/// <param name="matchStates">Match states.</param>
		public void UpdateState (BlockState state, params BlockState[] matchStates)
		{
			var description = new MatchDescription (mainBlockType, type, MainBlock ());
			for (int i = 0; i < _blocks.Count; i++) {
				var block = _blocks [i];
				var isMatche = false;
				for (int j = 0; j < matchStates.Length; j++) {
					var matchState = matchStates [j];
					if (block.state == matchState) {
						isMatche = true;
						break;
					}
				}
				// Unlike the overload above, blocks whose state is not in matchStates get neither
				// the new state nor MatchBlock.
				if (isMatche) {
					block.SetState (state);
					block.MatchBlock (description);
				}
			}
		}

		/// <summary>
		/// 主体となるブロックを取得（マッチした位置）
		/// </summary>
		/// <returns>The block.</returns>
		public BlockController MainBlock ()
		{
			if (_blocks == null)
				return null;

			BlockController controller = null;
			for (int i = 0; i < _blocks.Count; i++) {
				controller = _blocks [i];
				// The block sitting at (x, y) is the main block. If none is there, the last block
				// is returned, or null for an empty list.
				if (controller.x == _x && controller.y == _y) {
					return controller;
				}
			}
			
			return controller;
		}

		/// <summary>
		/// 主体となるブロックを設定 (モデルにも含まれていないとなりません)
		/// </summary>
		/// <param name="block">Block.</param>
		public void SetMainBlock (BlockController block)
		{
			// A block outside the model is ignored, so the main position always refers to a
			// member.
			if (ContainsBlock (block)) {
				_x = block.x;
				_y = block.y;
			}
		}

		/// <summary>
		/// 主体となるブロックの位置を調整（スペシャル生成用）
		/// </summary>
		public void AdjustMainBlock ()
		{
			// Sorts by x and then by y, so the middle element after sorting becomes the main
			// block. For 5 blocks that is index 2.
			_blocks.Sort (delegate(BlockController a, BlockController b) {
				var value = a.x.CompareTo (b.x);
				if (value == 0) {
					return a.y.CompareTo (b.y);
				}
				return value;
			});
			SetMainBlock (_blocks [_blocks.Count / 2]);
		}

		/// <summary>
		/// Score
		/// </summary>
		/// <value>The score.</value>
		public int score {
			get {
				return _score;
			}
			set {
				_score = value;
			}
		}

		/// <summary>
		/// Combo
		/// </summary>
		/// <value>The combo.</value>
		public int combo {
			get {
				return _combo;
			}
			set {
				_combo = value;
			}
		}

		/// <summary>
		/// X
		/// </summary>
		/// <value>The x.</value>
		public int x {
			get {
				return _x;
			}
			set {
				_x = value;
			}
		}

		/// <summary>
		/// Y
		/// </summary>
		/// <value>The y.</value>
		public int y {
			get {
				return _y;
			}
			set {
				_y = value;
			}
		}
		/// <summary>
		/// Type
		/// </summary>
		/// <value>The type.</value>
		public MatchType type {
			get {
				return _type;
			}
			set {
				_type = value;
			}
		}

		/// <summary>
		/// Blocks
		/// </summary>
		/// <value>The blocks.</value>
		public List<BlockController> blocks {
			get {
				return _blocks;
			}
		}

		/// <summary>
		/// Count of blocks
		/// </summary>
		/// <value>The block count.</value>
		public int blockCount {
			get {
				return _blocks.Count;
			}
		}

		/// <summary>
		/// マッチ情報
		/// </summary>
		/// <value>The information.</value>
		public string information {
			get {
				return _information;
			}
			set {
				_information = value;
			}
		}

		/// <summary>
		/// メインブロックの Type
		/// </summary>
		/// <value>The type of the main block.</value>
		public BlockType mainBlockType {
			get {
				var block = MainBlock ();
				if (block == null)
					return BlockType.Normal;
				return block.type;
			}
		}

		/// <summary>
		/// ブロックを追加
		/// </summary>
		/// <param name="blocks">Blocks.</param>
		public void AddBlocks (List<BlockController> blocks)
		{
			// The type is recomputed because the block count may have moved past a size threshold.
			BlockListHelper.ConcatBlocks (_blocks, blocks);
			UpdateModel ();
		}

		/// <summary>
		/// マッチモデルにブロックが含まれているか
		/// </summary>
		/// <returns><c>true</c>, if block was containsed, <c>false</c> otherwise.</returns>
		/// <param name="block">Block.</param>
		public bool ContainsBlock (BlockController block)
		{

			if (block == null)
				return false;
			return _blocks.Contains (block);
		}

		/// <summary>
		/// マッチモデルにブロックが含まれているか（複数）
		/// </summary>
		/// <returns><c>true</c>, if blocks was containsed, <c>false</c> otherwise.</returns>
		/// <param name="targets">Targets.</param>
		public bool ContainsBlocks (List<BlockController> targets)
		{
			return BlockListHelper.ContainsBlocks (_blocks, targets);   
		}

		/// <summary>
		/// 連鎖ブロック（スペシャル想い出のような）が含まれるか
		/// </summary>
		/// <returns><c>true</c>, if chainable block was containsed, <c>false</c> otherwise.</returns>
		public bool ContainsChainableBlock ()
		{
			return GetChainableBlocks ().Count > 0;
		}

		/// <summary>
		/// 連鎖ブロック（スペシャル想い出のような）を取得
		/// </summary>
		/// <returns>The chainable blocks.</returns>
		public List<BlockController> GetChainableBlocks ()
		{
			var list = new List<BlockController> ();
			for (int i = 0; i < _blocks.Count; i++) {
				var block = _blocks [i];
				if (block.chainable) {
					list.Add (block);
				}
			}
			return list;
		}

		/// <summary>
		/// アイテムブロックが含まれるか
		/// </summary>
		/// <returns><c>true</c>, if item block was containsed, <c>false</c> otherwise.</returns>
		public bool ContainsItemBlock ()
		{
			return GetItemBlocks ().Count > 0;
		}

		/// <summary>
		/// アイテムブロックを取得
		/// </summary>
		/// <returns>The item blocks.</returns>
		public List<BlockController> GetItemBlocks ()
		{
			return BlockListHelper.GetBlocksWithType (_blocks, BlockType.Item);
		}

		public override string ToString ()
		{
			return string.Format ("[MatchModel: score={0}, x={1}, y={2}, type={3}, blocks={4}, blockCount={5}]", score, x, y, type, _blocks, blockCount);
		}
	}
}
