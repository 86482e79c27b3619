/*
 * Expands a match into the follow-on matches set off by its chainable blocks. CheckChainBlock asks
 * the match for its chainable blocks, turns each into a special match through GetChainMatches, and
 * recurses into those matches in turn. GetChainBlocks decides each block's area: bombs and cross
 * bombs are flagged isChained and contribute the blocks MatchFactory gives for them, and the block
 * itself is always included.
 */
using System.Collections.Generic;
using Game.Bacon.Puzzle.Common;
using Game.Bacon.Puzzle.Block;
using Game.Bacon.Puzzle.Model;
using Game.Bacon.Puzzle.Type;

namespace Game.Bacon.Puzzle.Logic
{
    public class ChainLogic
    {
        private PuzzleRuleModel _puzzleRule;

        public ChainLogic(PuzzleRuleModel puzzleRule)
        {

        }

        public List<MatchModel> CheckChainBlock(MatchModel match)
        {
            List<MatchModel> list = new List<MatchModel>();

            if (match == null)
            {
                return list;
            }

            // Results from deeper chains come before the matches that caused them. If match A
            // holds bomb B whose area contains cross bomb C, and C's area holds no further
            // chainable blocks, the result is [match for C, match for B].
            if (match.ContainsChainableBlock())
            {
                List<MatchModel> matchList = GetChainMatches(match);
                for (int i = 0; i < matchList.Count; i++)
                {
                    MatchModel chainMatch = matchList[i];
                    list.AddRange(CheckChainBlock(chainMatch));
                }

                list.AddRange(matchList);
            }

            return list;
        }

        private List<MatchModel> GetChainMatches(MatchModel match)
        {
            List<MatchModel> list = new List<MatchModel>();

            if (match == null)
            {
                return list;
            }

            List<BlockController> chainableBlocks = match.GetChainableBlocks();
            for (int i = 0; i < chainableBlocks.Count; i++)
            {
                BlockController chainBlock = chainableBlocks[i];
                List<BlockController> chainBlockList = GetChainBlocks(chainBlock);
                // Filters out null entries, since for any non-null block the list holds at least
                // the block itself.
                if (chainBlockList.Count > 0)
                {
                    // The new match is placed at the chain block's coordinates.
                    MatchModel chainMatch = new MatchModel(chainBlockList, chainBlock.x, chainBlock.y, 1);
                    chainMatch.type = MatchType.Special;
                    list.Add(chainMatch);
                }
            }

            return list;
        }

        private List<BlockController> GetChainBlocks(BlockController block)
        {
            List<BlockController> list = new List<BlockController>();

            if (block == null)
            {
                return list;
            }

            if (block.type == BlockType.Bomb)
            {
                // Flagged before its area is gathered.
                block.isChained = true;

                list.AddRange(MatchFactory.instance.GetBombBlocks(block));
            }
            else if (block.type == BlockType.CrossBomb)
            {
                block.isChained = true;

                list.AddRange(MatchFactory.instance.GetCrossBombBlocks(block));
            }

            // Adds the block only if its area did not already include it, so it appears once;
            // other block types produce a list of just themselves.
            if (list.Contains(block) == false)
            {
                list.Add(block);
            }

            return list;
        }
    }
}
