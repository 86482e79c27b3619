/*
 * Builds the sets of blocks to clear when a special block fires, and records them in a MatchModel.
 * GetMatch dispatches on the block's type. A character block goes through GetCharacterEffect, a
 * two-stage weighted random draw from the rule's effect tables, and then through
 * GetCharacterMatch, which calls the random-bomb, random-color or all-erase builders. Each builder
 * that adds blocks leaves out Drink and Character blocks, and bomb-style sets also keep only
 * blocks in the Wait state. Init must run first, because the color count and the effect tables are
 * read from the rule model stored by the base class.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Game.Bacon.Puzzle.Block;
using Game.Bacon.Puzzle.Model;
using Game.Bacon.Puzzle.Type;
using Game.Bacon.Puzzle.Utility;

namespace Game.Bacon.Puzzle.Common
{
	public class MatchFactory : PuzzleManager<MatchFactory>
	{
		public MatchFactory() {}

		public override void Init(PuzzleRuleModel puzzleRule) {
			base.Init(puzzleRule);
		}

		/// <summary>
		/// Draws colorNum colors from the rule's typeNum colors and adds every block of each drawn
		/// color.
		/// </summary>
		public MatchModel RandomColorMatch(BlockController block, int colorNum = 1)
		{
			var model = new MatchModel(block, 1);
			foreach (var color in BlockColorExtension.RandomColors(colorNum, _puzzleRule.typeNum)) {
				// A fresh list is built per color, so the type filters apply only to the blocks
				// just fetched.
				var blocks = new List<BlockController>();
				blocks.AddRange(BlockFactory.instance.GetBlocksWithColor(color));
				blocks.RemoveBlocksWithType(BlockType.Drink);
				blocks.RemoveBlocksWithType(BlockType.Character);
				model.AddBlocks(blocks);
			}
			return model;
		}
		
		/// <summary>
		/// For each bomb, a random Normal block in the Wait state is chosen and its neighbours
		/// within distance 1 are added. If no such block is found, that bomb adds nothing.
		/// </summary>
		public MatchModel RandomBombMatch(BlockController block, int bombNum = 1)
		{
			var model = new MatchModel(block, 1);
			for (int i = 0; i < bombNum; i++) {
				var tmpBlock = BlockFactory.instance.GetRandomBlock(BlockType.Normal, BlockState.Wait);
				if (tmpBlock != null) {
					var blocks = BlockFactory.instance.GetBlocksWithNearest(tmpBlock.x, tmpBlock.y, 1);
					blocks.RemoveBlocksWithType(BlockType.Drink);
					blocks.RemoveBlocksWithType(BlockType.Character);
					// Drops blocks that are not waiting, so blocks already moving or clearing are
					// not matched again.
					blocks.RemoveBlocksExceptState(BlockState.Wait);
					model.AddBlocks(blocks);
				}
			}
			return model;
		}
		
		public MatchModel AllMatch(BlockController block)
		{
			var model = new MatchModel(block, 1);
			model.AddBlocks(BlockFactory.instance.GetBlocksExceptTypes(new BlockType[] { BlockType.Character, BlockType.Drink }));
			return model;
		}

		public MatchModel BombMatch(BlockController block)
		{
			var model = new MatchModel(block, 1);
			// A null block yields a model with no added blocks, and the same holds in
			// CrossBombMatch.
			if (block != null) {
				var blocks = GetBombBlocks(block);
				model.AddBlocks(blocks);
			}
			
			return model;
		}
		
		public MatchModel CrossBombMatch(BlockController block)
		{
			var model = new MatchModel(block, 1);
			if (block != null) {
				var blocks = GetCrossBombBlocks(block);
				model.AddBlocks(blocks);
			}
			
			return model;
		}

		public List<BlockController> GetBombBlocks(BlockController block)
		{
			var blocks = new List<BlockController>();
			if (block != null) {
				blocks.AddRange(BlockFactory.instance.GetBlocksWithNearest(block.x, block.y, 1));
				blocks.RemoveBlocksWithType(BlockType.Drink);
				blocks.RemoveBlocksWithType(BlockType.Character);
				blocks.RemoveBlocksExceptState(BlockState.Wait);
			}
			return blocks;
		}
		
		public List<BlockController> GetCrossBombBlocks(BlockController block)
		{
			var blocks = new List<BlockController>();
			if (block != null) {
				blocks.AddRange(BlockFactory.instance.GetBlocksWithColumn(block.x));
				// The row is merged into the column list, so the set forms a cross through the
				// block.
				blocks.ConcatBlocks(BlockFactory.instance.GetBlocksWithRow(block.y));
				blocks.RemoveBlocksWithType(BlockType.Drink);
				blocks.RemoveBlocksWithType(BlockType.Character);
				blocks.RemoveBlocksExceptState(BlockState.Wait);
			}
			return blocks;
		}
		
		/// <summary>
		/// Reads block.type before any null check, so the block must be non-null. Character and
		/// Drink matches are marked Special, which makes MatchScoreCalculator score them per block.
		/// Any other type returns a model with no added blocks.
		/// </summary>
		public MatchModel GetMatch(BlockController block)
		{
			MatchModel model = null;

			switch (block.type) {
			case BlockType.Character:
				model = GetCharacterMatch(block);
				model.type = MatchType.Special;
				break;
			case BlockType.Bomb:
				model = BombMatch(block);
				break;
			case BlockType.CrossBomb:
				model = CrossBombMatch(block);
				break;
			case BlockType.Drink:
				model = RandomColorMatch(block, 1);
				model.type = MatchType.Special;
				break;
			default:
				model = new MatchModel(block, 1);
				break;
			}

			return model;
		}

		public MatchModel GetCharacterMatch(BlockController block)
		{
			MatchModel model = null;

			var effect = GetCharacterEffect();
						
			switch (effect) {
			case CharacterEffect.RandomBomb1:
				model = RandomBombMatch(block, 1);
				break;
			case CharacterEffect.RandomBomb2:
				model = RandomBombMatch(block, 2);
				break;
			case CharacterEffect.RandomBomb3:
				model = RandomBombMatch(block, 3);
				break;
			case CharacterEffect.EnergyDrink1:
				model = RandomColorMatch(block, 1);
				break;
			case CharacterEffect.EnergyDrink2:
				model = RandomColorMatch(block, 2);
				break;
			case CharacterEffect.EnergyDrink3:
				model = RandomColorMatch(block, 3);
				break;
			case CharacterEffect.AllErase:
				model = AllMatch(block);
				break;
			default:
				model = new MatchModel(block, 1);
				break;
			}

			return model;
		}
		
		/// <summary>
		/// Rates are in units out of 10000. For example, with effect rates 6000 and 4000, a roll of
		/// 7500 passes 6000 and stops at the cumulative 10000, so the second entry is chosen. A
		/// roll beyond the total falls through with the last entry still held.
		/// </summary>
		public CharacterEffect GetCharacterEffect()
		{
			var rate = UnityEngine.Random.Range(0, 10000);
			int checkRate = 0;
			TargetEffectModel targetModel = null;
			for (int i = 0; i < _puzzleRule.targetEffects.Count; i++) {
				targetModel = _puzzleRule.targetEffects[i];
				checkRate += targetModel.rate;
				if (rate < checkRate) {
					break;
				}
			}

			// This is only null when targetEffects is empty.
			if (targetModel == null) {
				return CharacterEffect.RandomBomb1;
			}

			rate = UnityEngine.Random.Range(0, 10000);
			checkRate = 0;
			for (int i = 0; i < targetModel.levels.Count; i++) {
				var levelModel = targetModel.levels[i];
				checkRate += levelModel.rate;
				if (rate < checkRate) {
					return (CharacterEffect)(levelModel.type);
				}
			}

			// Reached when the level rates sum to less than the roll.
			return CharacterEffect.RandomBomb1;
		}

		/// <summary>
		/// Picks an integer uniformly below the count of CharacterEffect values and casts it to the
		/// enum.
		/// </summary>
		public CharacterEffect RandomEffect()
		{
			return (CharacterEffect)UnityEngine.Random.Range(0, Enum.GetValues(typeof(CharacterEffect)).Length);
		}
	}

}
