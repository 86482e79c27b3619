/*
 * Helpers that merge, filter and count lists of block views and block controllers by type, state
 * and color. The in-place helpers change the list they are called on. When they get a null list
 * they return quietly, and the view versions hand back the list they were given. The Get helpers
 * never touch their input: each builds and returns a new list or dictionary, which is empty when
 * the input is null. GetMajorBlockColor counts colors with GetBlockColorTable and then picks the
 * most frequent one.
 */
using System;
using System.Collections.Generic;
using Game.Bacon.Puzzle.Block;
using Game.Bacon.Puzzle.Model;
using Game.Bacon.Puzzle.Type;
using Game.Bacon.Puzzle.View;

namespace Game.Bacon.Puzzle.Utility
{
	public static class BlockListHelper
	{
		// MARK: - BlockView

		public static bool ContainsBlocks(this List<BlockView> blocks, List<BlockView> targets)
		{
			if (blocks == null || targets == null)
			{
				return false;
			}

			// This is true as soon as any one target is in blocks, not only when all of them are,
			// and an empty targets list gives false. Each Contains scans the whole list, so the
			// cost grows with targets times blocks.
			for (int i = 0; i < targets.Count; i++)
			{
				var target = targets[i];
				if (blocks.Contains(target))
				{
					return true;
				}
			}
			
			return false;
		}

		public static List<BlockView> ConcatBlocks(this List<BlockView> blocks, List<BlockView> addBlocks)
		{
			if (blocks == null || addBlocks == null)
			{
				return blocks;
			}

			for (int i = 0; i < addBlocks.Count; i++)
			{
				var addBlock = addBlocks[i];
				// Blocks already in the list are skipped, and so are repeats inside addBlocks
				// itself, so the result has no new duplicates and keeps the order of first
				// appearance.
				if (!blocks.Contains(addBlock))
				{
					blocks.Add(addBlock);
				}
			}

			return blocks;
		}

		public static List<BlockView> RemoveBlocksWithType(this List<BlockView> blocks, BlockType type)
		{
			if (blocks == null)
			{
				return blocks;
			}

			for (int i = 0; i < blocks.Count; i++)
			{
				var block = blocks[i];
				if (block.type == type)
				{
					// Earlier matches are already gone, so Remove takes out the element at index
					// i.
					blocks.Remove(block);
					// Stepping back makes up for the shift after a removal. With [A, B] where both
					// match, A is removed at i=0, i becomes -1 and then 0, so B is still checked.
					i--;
				}
			}

			return blocks;
		}

		// MARK: - BlockController

		public static bool ContainsBlocks(this List<BlockController> blocks, List<BlockController> targets)
		{
			if (blocks == null || targets == null)
			{
				return false;
			}

			for (int i = 0; i < targets.Count; i++)
			{
				var target = targets[i];
				if (blocks.Contains(target))
				{
					return true;
				}
			}
			
			return false;
		}

		public static void ConcatBlocks(this List<BlockController> blocks, List<BlockController> addBlocks)
		{
			if (blocks == null || addBlocks == null)
			{
				return;
			}

			for (int i = 0; i < addBlocks.Count; i++)
			{
				var addBlock = addBlocks[i];
				if (!blocks.Contains(addBlock))
				{
					blocks.Add(addBlock);
				}
			}
		}

		public static void RemoveBlocksWithType(this List<BlockController> blocks, BlockType type)
		{
			if (blocks == null)
			{
				return;
			}

			for (int i = 0; i < blocks.Count; i++)
			{
				var block = blocks[i];
				if (block.type == type)
				{
					blocks.Remove(block);
					// Same step-back as in the view version, so neighbouring matches are not
					// skipped.
					i--;
				}
			}
		}

		public static void RemoveBlocksExceptState(this List<BlockController> blocks, BlockState state)
		{
			if (blocks == null)
			{
				return;
			}

			for (int i = 0; i < blocks.Count; i++)
			{
				var block = blocks[i];
				// Everything whose state differs is removed, so only blocks in the given state are
				// left.
				if (block.state != state)
				{
					blocks.Remove(block);
					i--;
				}
			}
		}
		
		public static List<BlockController> GetBlocksWithType(List<BlockController> blocks, BlockType type)
		{
			// The result is always a new list, never null, and the input list is not changed.
			List<BlockController> resultBlocks = new List<BlockController>();
			if (blocks == null)
			{
				return resultBlocks;
			}

			for (int i = 0; i < blocks.Count; i++)
			{
				var block = blocks[i];
				if (block.type == type)
				{
					resultBlocks.Add(block);
				}
			}

			return resultBlocks;
		}

		public static List<BlockController> GetBlocksWithColor(List<BlockController> blocks, BlockColor color)
		{
			List<BlockController> resultBlocks = new List<BlockController>();
			if (blocks == null)
			{
				return resultBlocks;
			}

			for (int i = 0; i < blocks.Count; i++)
			{
				var block = blocks[i];
				if (block.color == color)
				{
					resultBlocks.Add(block);
				}
			}

			return resultBlocks;
		}

		public static Dictionary<BlockColor, int> GetBlockColorTable(List<BlockController> blocks)
		{
			Dictionary<BlockColor, int> colorTable = new Dictionary<BlockColor, int>();
			if (blocks == null)
			{
				return colorTable;
			}

			for (int j = 0; j < blocks.Count; j++)
			{
				var block = blocks[j];
				var color = block.color;
				// A count is updated by removing the key and adding it again. Two Red and one Blue
				// give Red=2, Blue=1.
				if (colorTable.ContainsKey(color))
				{
					var num = colorTable[color];
					num++;
					colorTable.Remove(color);
					colorTable.Add(color, num);
				}
				else
				{
					colorTable.Add(color, 1);
				}
			}

			return colorTable;
		}

		public static BlockColor GetMajorBlockColor(List<BlockController> blocks)
		{
			if (blocks == null)
			{
				return BlockColor.None;
			}

			var colorTable = GetBlockColorTable(blocks);
			var majorColor = BlockColor.None;
			// The first pass usually takes the first color, because None is not a key unless a
			// block has that color. A strictly larger count is needed to replace the current pick,
			// so on a tie the color enumerated first wins. An empty list returns None.
			foreach (var color in colorTable.Keys)
			{
				if (!colorTable.ContainsKey(majorColor))
				{
					majorColor = color;
				}
				else if (colorTable[majorColor] < colorTable[color])
				{
					majorColor = color;
				}
			}

			return majorColor;
		}
	}
}
