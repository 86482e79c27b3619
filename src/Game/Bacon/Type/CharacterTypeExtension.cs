using Game.Bacon.Puzzle.View;
using UnityEngine;

namespace Game.Bacon.Type {
    /// <summary>
    /// Character colours in CharacterType order, from Hero (1). Any value outside the list falls
    /// back to gray.
    /// </summary>
    static class CharacterTypeExtension {
        static Color[] colorList = new Color[]{
            Color.red,
            Color.green,
            Color.blue,
        };

        public static Color GetGitaiColor(this CharacterType type) {
            // Also catches other casts, so values such as 0 or 4 return gray instead of throwing.
            if(colorList.Length < (int)type || (int)type < 1) {
                return Color.gray;
            }
            return colorList[(int)type - 1];
        }
    }
}
