/*
 * Finds colour matches on BlockFactory's grid. The directional GetMatchBlocks walks out from a
 * cell while neighbours share its colour and pass a state rule. The combined GetMatchBlocks keeps
 * a horizontal or vertical line only when it reaches matchNum. BlockWillMatch and TryExchangeBlock
 * test possible moves by swapping two cells in the factory, counting, then swapping back, so the
 * grid changes briefly during each test. CheckMatchBlocks groups overlapping lines into numbered
 * MatchModel objects, and matchTest lets neighbours that are generating or falling count as well.
 */
using System.Collections.Generic;
using Game.Bacon.Puzzle.Model;
using Game.Bacon.Puzzle.Type;
using Game.Bacon.Puzzle.Block;
using Game.Bacon.Puzzle.Utility;

namespace Game.Bacon.Puzzle.Common
{
		/// <summary> マッチの検知 </summary>
		public class MatchChecker : PuzzleManager<MatchChecker>
		{
		public override void Init (PuzzleRuleModel puzzleRule) {
			base.Init (puzzleRule);
		}

				/// <summary> ブロックがマッチするか判定 </summary>
				public Direction BlockWillMatch (int x, int y, bool matchTest = false)
				{
						// Direction is used as bit flags, so several neighbours can be set in one
						// result.
						Direction direction = Direction.None;
						// 左のブロック
						var result = TryExchangeBlock (x, y, x - 1, y, matchTest);
						// When ExchangeBlock reports false, the swap is not tried and this
						// direction stays unset.
						if (result) {
								direction |= Direction.Left;
						}

						// 右のブロック
						result = TryExchangeBlock (x, y, x + 1, y, matchTest);
						if (result) {
								direction |= Direction.Right;
						}

						// 上のブロック
						result = TryExchangeBlock (x, y, x, y + 1, matchTest);
						if (result) {
								direction |= Direction.Up;
						}

						// 下のブロック
						result = TryExchangeBlock (x, y, x, y - 1, matchTest);
						if (result) {
								direction |= Direction.Down;
						}

						return direction;
				}

		/// <summary> 交換してマッチするか判定 </summary>
		public bool TryExchangeBlock (int x, int y, int targetX, int targetY, bool matchTest = false)
				{
				var ex = BlockFactory.instance.ExchangeBlock (x, y, targetX, targetY);
						if (ex) {
								// Only lines through the target cell, where the moved block now
								// sits, are counted; the block swapped into (x, y) is not checked.
								var count = GetMatchCount (targetX, targetY, matchTest);
								// Swapping again restores the grid before the result is returned.
								BlockFactory.instance.ExchangeBlock (x, y, targetX, targetY);
								if (count >= matchNum) {
										return true;
								}
						}
						return false;
				}

		/// <summary> マッチ可能なブロックチェック </summary>
		public void CheckMatchableBlocks ()
		{
			for (int x = 0; x < blockNumX; ++x) {
								for (int y = 0; y < blockNumY; ++y) {
										var block = BlockFactory.instance.GetBlock (x, y);
										// Stores each block's move mask using the strict state
										// rule (matchTest false).
										if (block != null)
						block.matchableDirection = BlockWillMatch (x, y);
								}
						}
				}
		/// <summary> マッチを検知 </summary>
		public List<BlockController> CheckMatchBlocks_Old ()
				{
				var allMatchs = new List<BlockController>();
				for (int x = 0;x<blockNumX;++x) {
						for (int y = 0; y < blockNumY; ++y) {
								// 上と右をチェック
								var right = GetMatchBlocks (x, y, Direction.Right);
								if (right.Count >= matchNum) {
										allMatchs.ConcatBlocks (right);
								}
								var down = GetMatchBlocks (x, y, Direction.Down);
								if (down.Count >= matchNum) {
										allMatchs.ConcatBlocks (down);
										}
								}
						}
				
				return allMatchs;
				}
		
		/// <summary> マッチを検知 </summary>
		public List<MatchModel> CheckMatchBlocks (bool matchTest = false)
		{
				var allMatchs = new List<MatchModel> ();
		for (int x = 0; x < blockNumX; ++x) {
			for (int y = 0; y < blockNumY; ++y) {
				var blocks = GetMatchBlocks (x, y, matchTest);
				var exist = false;
								for (int i = 0;i<allMatchs.Count;++i) {
					var matchs = allMatchs [i];
					// A block set that overlaps an existing group is merged into the first such
					// group only; groups are never merged with each other.
					exist = matchs.ContainsBlocks (blocks);
										if (exist) {
												matchs.AddBlocks (blocks);
												break;
										}
								}
				if (exist) continue;
								if (blocks.Count > 0) {
				// Groups are numbered from 1 in the order they are found. Example: a red run at
				// (0,0)–(2,0) forms group 1 at (0,0), and the visits to (1,0) and (2,0) merge into
				// it.
				var model = new MatchModel (blocks, x, y, allMatchs.Count + 1);
										allMatchs.Add (model);
					}
				}
		}
			
			return allMatchs;
		}

		/// <summary> マッチを検知 </summary>
		public MatchModel CheckMatchBlock (int x, int y, bool matchTest = false)
		{
			var blocks = MatchChecker.instance.GetMatchBlocks (x, y, matchTest);
			// Returns null when no line through the cell reaches matchNum.
			if (blocks.Count <= 0) return null;
			var model = new MatchModel (blocks, x, y, 1);
			return model;
		}

		/// <summary> 一列にマッチしている数 </summary>
		public int GetMatchCount (int x, int y, bool matchTest = false)
		{
						// Zero when neither the horizontal nor the vertical line reaches matchNum.
						return GetMatchBlocks (x, y, matchTest).Count;
				}
		/// <summary> 一列にマッチしているブロック配列 </summary>
		public List<BlockController> GetMatchBlocks (int x, int y, Direction direction, bool matchTest = false)
		{
						var blocks = new List<BlockController> ();
						var block = BlockFactory.instance.GetBlock (x, y);
						BlockController neighbor = null;
						// The origin is always the first entry, so a non-empty result has at least
						// one block.
						if (block == null) return blocks;
						blocks.Add (block);
						while (blocks.Count > 0) {
								if (direction == Direction.Right) {
										// The step distance is blocks.Count, so each pass looks
										// one cell further. Here Up moves to lower y and Down to
										// higher y, and any other direction leaves neighbor null
										// and stops at once.
										neighbor = BlockFactory.instance.GetBlock (x + blocks.Count, y);
								} else if (direction == Direction.Left) {
										neighbor = BlockFactory.instance.GetBlock (x - blocks.Count, y);
								} else if (direction == Direction.Up) {
										neighbor = BlockFactory.instance.GetBlock (x, y - blocks.Count);
								} else if (direction == Direction.Down) {
										neighbor = BlockFactory.instance.GetBlock (x, y + blocks.Count);
								}
				if (neighbor == null) {
					break;
				} 
				// Example: red at x = 2 and x = 3, blue at x = 4, walking Right returns 2 blocks.
				if (neighbor.color == BlockColor.None || block.color != neighbor.color) {
					break;
				} 
				// With matchTest the origin's state is not checked, and neighbours may be None,
				// Generate or Fall; otherwise both blocks must be in state None.
				if (matchTest) {
					if (neighbor.state == BlockState.None || neighbor.state == BlockState.Generate || neighbor.state == BlockState.Fall) {
						blocks.Add (neighbor);
					} else {
						break;
					}
				} else {
					if (block.state == BlockState.None && neighbor.state == BlockState.None) {
						blocks.Add (neighbor);
					} else {
						break;
					}
								}
						}
						return blocks;
				}

				/// <summary> 縦横マッチしているブロック配列 </summary>
		public List<BlockController> GetMatchBlocks (int x, int y, bool matchTest = false)
				{
						var allMatchs = new List<BlockController>();
						// 横
						var left = GetMatchBlocks (x, y, Direction.Left, matchTest);
						var right = GetMatchBlocks (x, y, Direction.Right, matchTest);
						// Both walks include the origin, hence the -1. Example: left 2 and right 3
						// make a run of 4 cells, which passes when matchNum is 3.
						if (left.Count + right.Count - 1 >= matchNum) {
								allMatchs.ConcatBlocks (left);
								allMatchs.ConcatBlocks (right);
						}
						// 縦
						var up = GetMatchBlocks (x, y, Direction.Up, matchTest);
						var down = GetMatchBlocks (x, y, Direction.Down, matchTest);
						if (up.Count + down.Count - 1 >= matchNum) {
								allMatchs.ConcatBlocks (up);
								allMatchs.ConcatBlocks (down);
						}
						return allMatchs;
				}

		/// <summary> マッチ可能なブロック配列を取得 </summary>
		public List<BlockController> GetMatchableBlocks (bool matchTest = false)
		{
			var allMatchs = new List<BlockController>();
			for (int x = 0; x < blockNumX; ++x) {
				for (int y = 0; y < blockNumY; ++y) {
										// Direction is computed before the null check, so the swap
										// tests run even for an empty cell.
										var direction = BlockWillMatch (x, y, matchTest);
										var block = PuzzleManager<BlockFactory>.instance.GetBlock (x, y);
										if (block == null) continue;
										block.matchableDirection = direction;
										// A block counts when any one of the four direction bits
										// is set.
										if ((direction & Direction.Left) != 0 ||
												(direction & Direction.Right) != 0 ||
												(direction & Direction.Down) != 0 ||
												(direction & Direction.Up) != 0) {
												allMatchs.Add (block);
										}
								}
						}
				return allMatchs;
				}

		/// <summary> マッチ可能なブロックがあるか </summary>
		public bool IsMatchable (bool matchTest = false)
				{
				return GetMatchableBlocks (matchTest).Count > 0;
				}

		/// <summary> マッチ可能なブロックの数 </summary>
		public int MatchableCount ()
				{
				// Always uses the strict state rule, unlike IsMatchable.
				return GetMatchableBlocks (false).Count;
				}

				/// <summary> デバッグ用 </summary>
		public void Log (List<BlockController> blocks)
				{
				}
		}
}
