/*
 * Holds one match description: block type, match type and grid position, built from a Vector2,
 * integer coordinates, or a block whose x and y are copied.
 */
using UnityEngine;
using Game.Bacon.Puzzle.Model;
using Game.Bacon.Puzzle.Type;
using Game.Bacon.Puzzle.Block;

namespace Game.Bacon.Puzzle.Common
{
    /// <summary> マッチの説明を定義するクラス </summary>
        public class MatchDescription
        {
				private BlockType _blockType;
				private MatchType _matchType;
				private BlockController _block;
				private Vector2 _matchPosition = Vector2.zero;

				public MatchDescription (BlockType bType, MatchType mType, Vector2 position)
				{
						_blockType = bType;
						_matchType = mType;
						_matchPosition = position;
				}

				public MatchDescription (BlockType bType, MatchType mType, int x, int y)
				{
						_blockType = bType;
						_matchType = mType;
						_matchPosition.x = x;
						_matchPosition.y = y;
				}

				/// <summary>
				/// The block must not be null. Its position is copied once, so later moves of the
				/// block do not change matchPositionX or matchPositionY.
				/// </summary>
				public MatchDescription (BlockType bType, MatchType mType, BlockController block)
				{
						_blockType = bType;
						_matchType = mType;
						_matchPosition.x = block.x;
						_matchPosition.y = block.y;
						_block = block;
				}

				public int matchPositionX {
						// The stored float is cast to int, which drops any fractional part.
						get{ return (int)_matchPosition.x; }
				}

				public int matchPositionY {
						get{ return (int)_matchPosition.y; }
				}

				public BlockType blockType {
						get{ return _blockType; }
				}

				public MatchType matchType {
						get{ return _matchType; }
				}

				public BlockController block {
						// Null unless the block constructor was used.
						get{ return _block; }
						}
    }
}
