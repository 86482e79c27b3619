/*
 * Maps each block color to a piece sprite name, a sprite frame count and a bomb tint, and draws
 * random colors from the start of a fixed color order. Lookups index the parallel arrays by the
 * color's integer value, so index i of typeList, spriteNameList and bombColorList must describe
 * the same color. GetLength bounds the random draws. GetTypes supplies the pool that RandomColors
 * picks from without repeating a color.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game.Bacon.Puzzle.Type
{
    static class BlockColorExtension
    {
		static BlockColor[] typeList = new BlockColor[]{
			BlockColor.Blue,
			BlockColor.Yellow,
			BlockColor.Red,
			BlockColor.Green,
			BlockColor.Orange,
			BlockColor.Purple,
		};

        static string[] spriteNameList = new string[]{
			"puzzle_peace_blue",
			"puzzle_peace_yellow",
			"puzzle_peace_red",
			"puzzle_peace_green",
			"puzzle_peace_orange",
			"puzzle_peace_purple",
			string.Empty,
        };
		static Color[] bombColorList = new Color[]{
			CreateColor(0x38, 0xef, 0xff),
			CreateColor(0xf8, 0xff, 0x38),
			CreateColor(0xff, 0x38, 0x5d),
			CreateColor(0x38, 0xff, 0x46),
			CreateColor(0xf4, 0xa4, 0x38),
			CreateColor(0xea, 0x38, 0xff),
			Color.white,
		};
		static Dictionary<BlockColor, int> spriteNameInfo = new Dictionary<BlockColor, int> ()
		{
			{ BlockColor.Blue, 4 },
			{ BlockColor.Yellow, 3 },
			{ BlockColor.Red, 4 },
			{ BlockColor.Green, 4 },
			{ BlockColor.Orange, 3 },
			{ BlockColor.Purple, 3 },
		};

        public static BlockColor RandomColor()
        {
            // Unity's integer Random.Range excludes its upper bound, so with six entries this
            // yields 0 to 5, cast straight to the enum.
            return (BlockColor)Random.Range(0, GetLength());
        }

		public static BlockColor RandomColor(int max)
		{
			int maxValue = Mathf.Min(max, GetLength ());
			return (BlockColor)Random.Range(0, maxValue);
		}

		public static BlockColor[] RandomColors(int count, int max)
		{
            // count is capped by max so the loop draws no more than the pool holds. For example,
            // count 3 and max 4 pick three distinct colors out of the first four.
            int num = Mathf.Min(count, max);

			List<BlockColor> bombPieceTypes = new List<BlockColor> (GetTypes(max));

			BlockColor[] types = new BlockColor[num];
			for (int i = 0; i < num; i++) {
				int index = Random.Range (0, bombPieceTypes.Count);
				var type = bombPieceTypes [index];
				types [i] = type;
				// Removing each pick keeps later draws distinct, and the entries are unique, so
				// only that one color leaves the pool.
				bombPieceTypes.Remove (type);
			}

			return types;
		}

		public static BlockColor[] RandomColors(int count)
		{
            int max = GetLength();
			return RandomColors (count, max);
		}

		public static Color GetBombColor(this BlockColor type)
        {
            if (bombColorList.Length <= (int)type || (int)type < 0)
            {
                return Color.white;
            }

            return bombColorList[(int)type];
        }

        public static string GetSpriteName(this BlockColor type, int count = 0)
        {
            if (spriteNameList.Length <= (int)type || (int)type < 0)
            {
                return string.Empty;
            }

            // Appends a two-digit frame suffix: integer value 1 with count 3 gives
            // puzzle_peace_yellow_03, while counts of 100 or more keep all their digits.
            return spriteNameList[(int)type] + "_" + count.ToString().PadLeft(2, '0');
        }

		public static List<string> GetSpriteNames(this BlockColor type)
		{
			// Qualified with the class name because the local list declared below shadows the
			// static field.
			if (BlockColorExtension.spriteNameList.Length <= (int)type || (int)type < 0)
			{
				return null;
			}

			string pieceColorName = BlockColorExtension.spriteNameList[(int)type];
			// Turns the piece name into its animation name, then builds eight frames, _00 to _07.
			pieceColorName = pieceColorName.Replace ("peace", "sprite");

			int spriteCount = 8;

			List<string> spriteNameList = new List<string> ();

			for (int i = 0; i < spriteCount; i++) {
				string spriteName = string.Format ("{0}_{1}", pieceColorName, i.ToString().PadLeft(2, '0'));
				spriteNameList.Add (spriteName);
			}

			return spriteNameList;

		}

		public static int GetSpriteCount(this BlockColor type)
		{
			// The bound is checked against the dictionary's size but the lookup is by key, and
			// colors outside that range count as one frame.
			if (spriteNameInfo.Count <= (int)type || (int)type < 0)
			{
				return 1;
			}

			return spriteNameInfo[type];
		}

		public static BlockColor[] GetTypes(int max)
		{
			// Zero gives an empty array, and values above the color count are clamped to it.
			int num = Mathf.Min (max, GetLength ());

			BlockColor[] types = new BlockColor[num];

			for (int i = 0; i < num; i++) {
				types [i] = typeList [i];
			}

			return types;
		}

		public static BlockColor[] GetTypes()
		{
			return GetTypes (GetLength ());
		}

        public static int GetLength()
        {
			return typeList.Length;
        }

		private static Color CreateColor(int r, int g, int b)
		{
			return new Color (r / 255f, g / 255f, b / 255f);
		}
    }
}
