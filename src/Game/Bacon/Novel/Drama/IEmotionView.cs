/*
 * Drives one emotion's face: eyes and mouth each move to open, middle, closed, random or a named
 * state, and currentEye and currentMouse report the present one. It also exposes a type string, an
 * emotion name, a tint color and its GameObject.
 */
using UnityEngine;

namespace Game.Bacon.Novel.Drama
{
    public interface IEmotionView
    {
        string type { get; }
        void Init();

        Color color { get; set; }
        string currentEye { get; }
        string currentMouse { get; }
        string EmotionName { get; }

        void EyeOpen();
        void EyeMiddle();
        void EyeClose();
        void EyeRandom();
        void Eye(string eye);

        void MouseOpen();
        void MouseMiddle();
        void MouseClose();
        void MouseRandom();
        void Mouse(string mouse);

        GameObject gameObject { get; }
    }
}
