/*
 * A character view that switches emotions and named options by string key, with ContainsEmo and
 * ContainsOption to test whether a key exists, plus color and transform access.
 */
using UnityEngine;

namespace Game.Bacon.Novel.Drama
{
    public interface IEmotionListView
    {
        void SetEmo(string key);
        bool ContainsEmo(string key);
        void SetOption(string key, bool show);
        void ToggleOption(string key);
        bool ContainsOption(string key);
        IEmotionView emotion { get; }
        Color color { get; set; }
        Transform transform { get; }
        GameObject gameObject { get; }
    }
}
