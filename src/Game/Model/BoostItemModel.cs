/*
 * Boost item data with a field-by-field Clone. Helpers turn a numeric id string into a
 * BoostItemType and map a type to its sprite name through a table indexed by the type's integer
 * value.
 */
using System;

namespace Game.Model {
    public class BoostItemModel : ModelSuite.Model {
        public string id;
        public string name;
        public int num;
        public int exchangeType;
        public int exchangeNum;
        public bool notForSale;
        public string description;

        /// <summary>
        /// Copies every field into a new instance. Shared strings are fine because strings are
        /// immutable.
        /// </summary>
        public BoostItemModel Clone() {
            return new BoostItemModel {
                id = id,
                name = name,
                num = num,
                exchangeType = exchangeType,
                exchangeNum = exchangeNum,
                notForSale = notForSale,
                description = description,
            };
        }
    }

    internal static class BoostItemTypeExtension {
        private static string[] spriteNameList = new string[] {
            string.Empty,
            "work_boost_01",
            "work_boost_02",
            "work_boost_03",
            "work_boost_04",
            "work_boost_05",
            "work_boost_06",
        };

        /// <summary>
        /// Compares each enum value with the parsed id. A non-numeric id makes int.Parse throw
        /// FormatException, and a number that matches no value gives None.
        /// </summary>
        public static BoostItemType GetType(string id) {
            foreach (BoostItemType type in Enum.GetValues(typeof(BoostItemType))) {
                if ((int)type == int.Parse(id)) {
                    return type;
                }
            }
            return BoostItemType.None;
        }

        public static string GetSpriteName(this BoostItemType type) {
            int index = (int)type;
            // Values outside the table give an empty name, and index 0 is empty as well. A type
            // whose value is 3 yields "work_boost_03".
            if (index >= spriteNameList.Length || index < 0) {
                return string.Empty;
            }
            return spriteNameList[index];
        }
    }
}
