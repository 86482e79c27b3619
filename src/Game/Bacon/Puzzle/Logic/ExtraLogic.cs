/*
 * Handles the hint: ShowHint clears every hint on the board, then picks one random block from
 * MatchChecker's matchable blocks and shows a hint on it.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Bacon.Puzzle.Block;
using Game.Bacon.Puzzle.Common;
using Game.Bacon.Puzzle.Model;

namespace Game.Bacon.Puzzle.Logic
{
    public class ExtraLogic
    {
        private PuzzleRuleModel _puzzleRule;

        public ExtraLogic(PuzzleRuleModel puzzleRule)
        {
            _puzzleRule = puzzleRule;
        }

        public void ShowHint()
        {
            ResetHint();

            List<BlockController> list = MatchChecker.instance.GetMatchableBlocks(false);

            // With no matchable block the board is left with no hint.
            if (list.Count == 0)
            {
                return;
            }

            // Random.Range with integers excludes the upper bound, so the index runs from 0 to
            // Count - 1.
            BlockController block = list[Random.Range(0, list.Count)];
            if (block != null)
            {
                block.ShowHint();
            }
        }

        public void ResetHint()
        {
            // Visits every cell of the blockNumX by blockNumY grid, e.g. 7 × 7 gives 49 calls, so
            // any earlier hint is dismissed wherever it is.
            for (int i = 0; i < _puzzleRule.blockNumX; ++i)
            {
                for (int j = 0; j < _puzzleRule.blockNumY; ++j)
                {
                    BlockController block = BlockFactory.instance.GetBlock(i, j);
                    block.DismissHint();
                }
            }
        }
    }
}
