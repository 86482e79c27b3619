/*
 * Holds the serializable data for one puzzle block: its state, kind and rarity, its grid position
 * and its match-related flags. The defaults describe a None-type, Normal-rarity block at the
 * origin.
 */
using System;
using System.Collections.Generic;

namespace Game.Bacon.Puzzle.Model
{
	using Block;
	using Effect;
	using Type;
	using Utility;

	[Serializable]
	public class BlockModel
	{
		public BlockState		state	= BlockState.None;
		public List<BlockState>	states	= new List<BlockState>();

		public BlockType		type	= BlockType.None;
		public BlockColor		color	= BlockColor.None;
		public ItemRarity		rarity	= ItemRarity.Normal;

		public int				x		= 0;
		public int				y		= 0;

		public Direction		matchableDirection;

		public bool				isChained = false;

        public string           id;
    }
}
