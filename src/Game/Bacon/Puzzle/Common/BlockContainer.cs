/*
 * Holds the puzzle board as a list of columns, each a list of BlockController indexed by y, so a
 * block is reached as column x then row y. GetBlock(x, y) checks both indices against the real
 * list sizes and returns null when out of range, and every other query goes through it, so
 * off-board or missing cells are skipped and never throw. Queries scan either column by column
 * (GetAllBlocks) or row by row from y 0 upward (the state, color and type filters), which sets the
 * order of the returned lists. ExchangeBlock keeps the grid slots and each block's own x and y in
 * step, and callers rely on that for later lookups.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Game.Bacon.Puzzle.Type;
using Game.Bacon.Sound;
using Game.Bacon.Puzzle.Block;
using Game.Bacon.Puzzle.Model;

namespace Game.Bacon.Puzzle.Common
{
	/// <summary>
	/// ブロックコンテナクラス.
	/// </summary>
	public class BlockContainer
	{
		#region メンバ変数

		/// <summary> ブロック </summary>
		List<List<BlockController>> _blocks;

		/// <summary> X方向のブロック数 </summary>
		int _blockNumX;

		/// <summary> Y方向のブロック数 </summary>
		int _blockNumY;
		#endregion

		#region プロパティ

		/// <summary>
		/// ブロック取得プロバリティ
		/// </summary>
		public List<List<BlockController>> blocks
		{
			get
			{
				return _blocks;
			}
		}

		/// <summary>
		/// X方向のブロック数
		/// </summary>
		protected int blockNumX
		{
			get
			{
				return _blockNumX;
			}
		}

		/// <summary>
		/// y方向のブロック数
		/// </summary>
		protected int blockNumY
		{
			get
			{
				return _blockNumY;
			}
		}

		#endregion

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="x">x.</param>
		/// <param name="y">y.</param>
		public BlockContainer(int x, int y)
		{
			_blockNumX = x;
			_blockNumY = y;
			_blocks = new List<List<BlockController>>();
			// Creates one empty column per x, so the outer count equals x while every column
			// starts with no rows.
			for(int i = 0; i < _blockNumX; i ++)
			{
				List<BlockController> blockY = new List<BlockController>();
				_blocks.Add(blockY);
			}
		}

		/// <summary>
		/// ブロックセット
		/// </summary>
		/// <param name="x">x座標.</param>
		/// <param name="y">y座標.</param>
		/// <param name="block">ブロック.</param>
		public void SetBlock(int x, int y, BlockController block)
		{
			// Null blocks and coordinates at or past the board size are ignored without error.
			if(block == null)
				return;
			if(x >= blockNumX || y >= blockNumY)
				return;
			_blocks[x][y] = block;
		}
		
		/// <summary>
		/// ブロック取得
		/// </summary>
		/// <param name="x">x座標.</param>
		/// <param name="y">y座標.</param>
		public BlockController GetBlock(int x, int y)
		{
			// Both checks use the actual list counts rather than the declared sizes, so a short
			// column returns null for its higher rows.
			if(_blocks.Count <= x || x < 0)
				return null;
			
			List<BlockController> blocksY = _blocks[x];
			
			if(blocksY.Count <= y || y < 0)
				return null;
			
			return blocksY[y];
		}

		/// <summary>
		/// 任意の方向にあるブロックを返却する.
		/// </summary>
		/// <param name="block">起点ブロック.</param>
		/// <param name="direction">方向.</param>
		public BlockController GetBlock(BlockController block, Direction direction)
		{
			// The float position is cast to int, which truncates toward zero. A neighbour past the
			// edge, such as x of -1, reaches GetBlock and comes back null.
			Vector2 position = block.GetPosition(direction);

            return GetBlock((int)position.x, (int)position.y);
		}

		/// <summary>
		/// ブロック一覧取得
		/// </summary>
		public List<BlockController> GetAllBlocks()
		{
			List<BlockController> allBlocks = new List<BlockController>();
			
			// Column-major order: all of column 0 bottom to top, then column 1, and so on.
			for(int i = 0; i < blockNumX; i ++)
			{
				for(int j = 0; j < blockNumY; j ++)
				{
					BlockController block = GetBlock(i, j);
					if(block != null)
					{
						allBlocks.Add(block);
					}
				}
			}
			
			return allBlocks;
		}

        /// <summary>
        /// ブロック一覧取得(列指定)
        /// </summary>
        public List<BlockController> GetBlocksWithColumn(int column)
        {

            // Returns the container's own column list rather than a copy, so changes made to it
            // change the board.
            if (_blocks.Count <= column)
            {
                return null;
            }

            return _blocks[column];
        }

		/// <summary>
		/// 指定した行のブロックを取得する.
		/// </summary>
		/// <returns>The blocks with row.</returns>
		/// <param name="row">Row.</param>
		public List<BlockController> GetBlocksWithRow(int row)
		{
			List<BlockController> rowBlocks = new List<BlockController>();
			for(int i = 0; i < blockNumX; i ++)
			{
				BlockController block = GetBlock(i ,row);
				if(block != null)
				{
					rowBlocks.Add(block);
				}
			}

			return rowBlocks;
		}

        /// <summary>
        /// 指定した列の一番上にあるブロックを取得する
        /// </summary>
        public BlockController GetTopBlockWithColumn(int column)
        {
            List<BlockController> columnBlocks = GetBlocksWithColumn(column);
			if (columnBlocks == null)
			{
				return null;
			}

            if (columnBlocks.Count > 0)
            {
                // The last entry is the highest y in that column. An empty column returns null.
                return columnBlocks[columnBlocks.Count - 1];
            }

            return null;
        }

		/// <summary>
		/// 指定した状態のブロックリストを返す.
		/// </summary>
		/// <param name="state">State.</param>
		public List<BlockController> GetBlocksWithState(BlockState state)
		{
			List<BlockController> blocks = new List<BlockController>();
			for(int i = 0; i < _blockNumY; i ++)
			{
				for(int j = 0; j < _blockNumX; j ++)
				{
					BlockController block = GetBlock(j, i);
					if(block == null)
						continue;

					if(state == block.state)
					{
						blocks.Add(block);
					}
				}
			}

			return blocks;
		}

		/// <summary>
		/// 指定位置から距離が近いブロックを返却する.
		/// </summary>
		/// <param name="x">起点x.</param>
		/// <param name="y">起点y.</param>
		/// <param name="size">影響サイズ.</param>
		public List<BlockController> GetBlocksWithNearest(int x, int y, int size)
		{
			List<BlockController> blocks = new List<BlockController>();
			
			// Scans a square of side 2 * size + 1 centred on the point, origin included. For (2,
			// 3) with size 1 it checks x 1 to 3 and y 2 to 4, up to 9 blocks, and cells off the
			// board are dropped. Size 0 gives just the origin block.
			for(int i = x - size; i <= x + size; i ++)
			{
				for(int j = y - size; j <= y + size; j ++)
				{
					BlockController block = GetBlock(i, j);

					if (block == null) continue;

					blocks.Add(block);
				}
			}
			
			return blocks;
		}

		/// <summary>
		/// 指定した色のブロック一覧を取得する.
		/// </summary>
		/// <param name="color">色.</param>
		public List<BlockController> GetBlocksWithColor(BlockColor color)
		{
			List<BlockController> blocks = new List<BlockController>();
			for(int i = 0; i < blockNumY; i ++)
			{
				for(int j = 0; j < blockNumX; j ++)
				{
					BlockController block = GetBlock(j, i);
					if(block == null)
						continue;
					if(block.color == color)
					{
						blocks.Add(block);
					}
				}
			}
			return blocks;
		}

		/// <summary>
		/// 指定した種別のブロック一覧を取得する.
		/// </summary>
		/// <param name="type">ブロック種別.</param>
		public List<BlockController> GetBlocksWithType(BlockType type)
		{
			List<BlockController> blocks = new List<BlockController>();
			for(int i = 0; i < blockNumY; i ++)
			{
				for(int j = 0; j < blockNumX; j ++)
				{
					BlockController block = GetBlock(j, i);
					if(block == null)
						continue;
					if(block.type == type)
					{
						blocks.Add(block);
					}
				}
			}
			return blocks;
		}

		/// <summary>
		/// 一番下にある指定の種別のブロックを取得する.
		/// </summary>
		/// <param name="type">種別.</param>
		public List<BlockController> GetBottomBlocksWithType(BlockType type)
		{
			List<BlockController> blocks = new List<BlockController>();

			for(int i = 0; i < blockNumX; i ++)
			{
				// Row 0 is treated as the bottom, so only the first cell of each column is tested.
				BlockController block = GetBlock(i, 0);
				if(block == null)
					continue;
				if(block.type == type)
				{
					blocks.Add(block);
				}
			}

			return blocks;
		}

		/// <summary>
		/// 指定した種別のブロック一覧を取得する.
		/// </summary>
		/// <param name="types">複数の種別の場合はOR条件で検索する.</param>
		public List<BlockController> GetBlocksWithTypes(params BlockType[] types)
		{
			List<BlockController> blocks = new List<BlockController>();
			for(int i = 0; i < blockNumY; i ++)
			{
				for(int j = 0; j < blockNumX; j ++)
				{
					BlockController block = GetBlock(j, i);
					if(block == null)
						continue;
					// There is no break after a match, so if types repeats a value a matching
					// block is added once per repeat. An empty types array returns an empty list.
					for(int k = 0; k < types.Length; k ++)
					{
						BlockType type = types[k];
						if(block.type == type)
						{
							blocks.Add(block);
						}
					}

				}
			}
			return blocks;
		}

		/// <summary>
		/// 指定した種別以外のブロック一覧を取得する.
		/// </summary>
		/// <param name="types">Types.</param>
		public List<BlockController> GetBlocksExceptTypes(params BlockType[] types)
		{
			List<BlockController> blocks = new List<BlockController>();
			for(int i = 0; i < blockNumY; i ++)
			{
				for(int j = 0; j < blockNumX; j ++)
				{
					BlockController block = GetBlock(j, i);
					if(block == null)
						continue;
					bool isContinue = false;
					// A block is excluded as soon as its type matches any entry. With an empty
					// types array, every block on the board is returned.
					for(int k = 0; k < types.Length; k ++)
					{
						BlockType type = types[k];
						if(block.type == type)
						{
							isContinue = true;
							break;
						}
					}

					if(!isContinue)
					{
						blocks.Add(block);
					}
				}
			}
			return blocks;
		}

		/// <summary>
		/// 指定した種別のブロックが含まれているかを返す.
		/// </summary>
		/// <returns><c>true</c>, if a block of the type exists, <c>false</c> otherwise.</returns>
		/// <param name="type">Type.</param>
		public bool ContainsBlockWithType(BlockType type)
		{
			List<BlockController> block = GetBlocksWithType(type);
			return block.Count > 0;
		}
		
		/// <summary>
		/// ブロックを交換する.
		/// </summary>
		/// <param name="block">Block.</param>
		/// <param name="target">Target.</param>
		public bool ExchangeBlock(BlockController block, BlockController target)
		{
			if(block == null || target == null)
				return false;
			
			// The grid slots are written before the coordinates change, because both writes index
			// by the blocks' old positions. Swapping the coordinate updates with these lines would
			// write to the wrong cells.
			_blocks[target.x][target.y] = block;
			_blocks[block.x][block.y] = target;
			
			int tmpBlockX = block.x;
			int tmpBlockY = block.y;
			
			block.x = target.x;
			block.y = target.y;
			
			target.x = tmpBlockX;
			target.y = tmpBlockY;
			
			return true;
		}
		
		/// <summary>
		/// ブロックを交換する.
		/// </summary>
		/// <param name="x">x座標.</param>
		/// <param name="y">y座標.</param>
		/// <param name="targetX">交換先x座標.</param>
		/// <param name="targetY">交換先y座標.</param>
		public bool ExchangeBlock(int x, int y, int targetX, int targetY)
		{
			// Returns false without changes when either position holds no block.
			return ExchangeBlock(GetBlock(x, y), GetBlock(targetX, targetY));
		}


		/// <summary>
		/// ランダムに選択されたブロックを返す.
		/// </summary>
		public BlockController GetRandomBlock()
		{
			// UnityEngine.Random.Range with int arguments excludes the maximum, so x and y stay
			// inside the declared board. The result is still null if that cell holds no block.
			int x = UnityEngine.Random.Range(0, blockNumX);
			int y = UnityEngine.Random.Range(0, blockNumY);

			return GetBlock(x, y);
		}


		/// <summary>
		/// 特定のタイプと特定のステートを持つブロックからランダムで一つ返す
		/// </summary>
		public BlockController GetRandomBlock(BlockType type, BlockState state)
		{
			List<BlockController> result = new List<BlockController>();
			for (int i = 0; i < _blockNumY; i++)
			{
				for (int j = 0; j < _blockNumX; j++)
				{
					BlockController block = GetBlock(j, i);

					if (block != null && block.type == type && block.state == state)
					{
						result.Add(block);
					}
				}
			}

			if (result.Count == 0)
			{
				return null;
			}

			// Every block matching both type and state has an equal chance. Null is returned when
			// none match.
			return result[UnityEngine.Random.Range(0, result.Count)];
		}

	}
}
