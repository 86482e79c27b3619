/*
 * Describes how each block type is drawn. A static table keyed by type holds a base sprite name
 * and a frame count, and for some types a removal animation name; the extension methods read that
 * table to build sprite names. Names join the base name, an optional two-digit character id and a
 * two-digit frame index with underscores. For example, the drink's three frames are
 * puzzle_peace_drink_00 to puzzle_peace_drink_02. Types missing from the table get an empty name,
 * a null list or a frame count of one.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.Bacon.Puzzle.Model;
using System.Linq;

namespace Game.Bacon.Puzzle.Type
{
    /// <summary>
    /// Per-type sprite settings; the remove fields are filled only for types with a removal
    /// animation and stay null otherwise.
    /// </summary>
    public class BlockTypeDescriptionModel
    {
        public BlockType type;
        public string spriteName;
        public int spriteCount;
        public string removeSpriteName;
        public int removeSpriteCount;
    }

    static class BlockTypeExtension
    {
        /// <summary>
        /// Six entries, which GetLength and RandomType depend on; Normal, Bomb and CrossBomb share
        /// the same single-frame sprite.
        /// </summary>
        static Dictionary<BlockType, BlockTypeDescriptionModel> blockTypeDescription = new Dictionary<BlockType, BlockTypeDescriptionModel>()
        {
			{
				BlockType.Normal,
				new BlockTypeDescriptionModel()
				{
                    type = BlockType.Normal,
                    spriteName = "blank_white",
                    spriteCount = 1,
				}
			},
            {
                BlockType.Item,
                new BlockTypeDescriptionModel()
                {
                    type = BlockType.Item,
                    spriteName = "puzzle_peace_item",
                    spriteCount = 1,
                }
            },
            {
                BlockType.Drink,
                new BlockTypeDescriptionModel()
                {
                    type = BlockType.Drink,
                    spriteName = "puzzle_peace_drink",
                    spriteCount = 3,
                    removeSpriteName = "puzzle_sprite_drink",
                    removeSpriteCount = 8,
                }
            },
            {
                BlockType.Character,
                new BlockTypeDescriptionModel()
                {
                    type = BlockType.Character,
                    spriteName = "puzzle_peace_chara",
                    spriteCount = 4,
                    removeSpriteName = "puzzle_sprite_target",
                    removeSpriteCount = 10,
                }
            },
			{
				BlockType.Bomb,
				new BlockTypeDescriptionModel()
				{
					type = BlockType.Bomb,
					spriteName = "blank_white",
                    spriteCount = 1,
				}
			},
			{
				BlockType.CrossBomb,
				new BlockTypeDescriptionModel()
				{
					type = BlockType.CrossBomb,
					spriteName = "blank_white",
                    spriteCount = 1,
				}
			},
        };

        public static string GetSpriteName(this BlockType type)
        {
            if (blockTypeDescription.ContainsKey(type))
            {
                BlockTypeDescriptionModel model = blockTypeDescription[type];
                return model.spriteName;
            }
            else
            {
                return string.Empty;
            }
        }

        public static string GetRemoveSpriteName(this BlockType type)
        {
            if (blockTypeDescription.ContainsKey(type))
            {
                BlockTypeDescriptionModel model = blockTypeDescription[type];
                // Null for entries that set no removeSpriteName.
                return model.removeSpriteName;
            }
            else
            {
                return string.Empty;
            }
        }

        public static List<string> GetDrinkSpriteNames(this BlockType type)
        {
            if(!blockTypeDescription.ContainsKey(type))
            {
                return null;
            }
            
            BlockTypeDescriptionModel model = blockTypeDescription[type];

            // The frame count comes from the table, so this builds names for any listed type, not
            // only Drink.
            int spriteCount = model.spriteCount;

            List<string> spriteNameList = new List<string>();

            for (int i = 0; i < spriteCount; i++)
            {
                string spriteName = string.Format("{0}_{1}", model.spriteName, i.ToString().PadLeft(2, '0'));
                spriteNameList.Add(spriteName);
            }

            return spriteNameList;
        }

        public static List<string> GetDrinkRemoveSpriteNames(this BlockType type)
        {
            if (!blockTypeDescription.ContainsKey(type))
            {
                return null;
            }

            string removeSpriteName = GetRemoveSpriteName(type);

            // Uses a fixed eight frames rather than reading removeSpriteCount, which the table
            // also sets to eight for Drink.
            int spriteCount = 8;

            List<string> spriteNameList = new List<string>();

            for (int i = 0; i < spriteCount; i++)
            {
                string spriteName = string.Format("{0}_{1}", removeSpriteName, i.ToString().PadLeft(2, '0'));
                spriteNameList.Add(spriteName);
            }

            return spriteNameList;
        }

        public static List<string> GetTargetSpriteNames(this BlockType type, string charaId)
        {            
            if(!blockTypeDescription.ContainsKey(type))
            {
                return null;
            }
            
            BlockTypeDescriptionModel model = blockTypeDescription[type];

            int spriteCount = model.spriteCount;

            List<string> spriteNameList = new List<string>();

            for (int i = 0; i < spriteCount; i++)
            {
                // charaId is zero-padded to two characters, so Character with charaId "7" gives
                // puzzle_peace_chara_07_00 through _03. A null charaId throws at PadLeft.
                string spriteName = string.Format("{0}_{1}_{2}", model.spriteName, charaId.PadLeft(2, '0'), i.ToString().PadLeft(2, '0'));
                spriteNameList.Add(spriteName);
            }

            return spriteNameList;
        }

		public static List<string> GetTargetRemoveSpriteNames(this BlockType type, string charaId)
		{            
			if(!blockTypeDescription.ContainsKey(type))
			{
				return null;
			}
			
			string removeSpriteName = GetRemoveSpriteName(type);

			// A fixed ten frames, the same as the Character entry's removeSpriteCount, giving
			// puzzle_sprite_target_07_00 to _09 for charaId "7".
			int spriteCount = 10;

			List<string> spriteNameList = new List<string>();

			for (int i = 0; i < spriteCount; i++)
			{
				string spriteName = string.Format("{0}_{1}_{2}", removeSpriteName, charaId.PadLeft(2, '0'), i.ToString().PadLeft(2, '0'));
				spriteNameList.Add(spriteName);
			}

			return spriteNameList;
		}

        public static string GetItemSpriteName(this BlockType type, ItemRarity rarity)
        {
            // Only Item has rarity variants, so any other type returns an empty string before the
            // table is read.
            if(type != BlockType.Item)
            {
                return string.Empty;
            }
            
            if(!blockTypeDescription.ContainsKey(type))
            {
                return null;
            }

            BlockTypeDescriptionModel model = blockTypeDescription[type];

            // The rarity's integer value becomes the suffix, so a rarity of value 2 gives
            // puzzle_peace_item_02.
            return string.Format("{0}_{1}", model.spriteName, ((int)rarity).ToString().PadLeft(2, '0'));
        }

        public static int GetSpriteCount(this BlockType type)
        {
            if (blockTypeDescription.ContainsKey(type))
            {
                BlockTypeDescriptionModel model = blockTypeDescription[type];
                return model.spriteCount;
            }
            else
            {
                // Unknown types count as one frame, like the single-frame entries.
                return 1;
            }
        }

		public static BlockType[] GetTypes()
		{
			return  blockTypeDescription.Keys.ToArray ();
		}

		public static int GetLength()
		{
			return blockTypeDescription.Keys.Count;
		}

		public static BlockType RandomType()
		{
			// Random.Range excludes its upper bound, so this yields integers 0 to 5 cast to
			// BlockType. Which types those are depends on the enum's numbering.
			return (BlockType)Random.Range(0, GetLength());
		}
    }
}
