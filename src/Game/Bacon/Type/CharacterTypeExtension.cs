using Game.Bacon.Puzzle.View;
using UnityEngine;

namespace Game.Bacon.Type {
    /// <summary>
    /// Character colours indexed by the CharacterType integer value. Any value outside the list
    /// falls back to gray.
    /// </summary>
    static class CharacterTypeExtension {
        static Color[] colorList = new Color[]{
            Color.red,
            Color.green,
            Color.blue,
        };

        public static Color GetGitaiColor(this CharacterType type) {
            // Also catches negative casts, so values such as -1 or 3 return gray instead of
            // throwing.
            if(colorList.Length <= (int)type || (int)type < 0) {
                return Color.gray;
            }
            return colorList[(int)type];
        }
    }
}
