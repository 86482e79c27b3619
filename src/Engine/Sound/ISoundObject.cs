/*
 * Lets callers tell whether a sound object is music or an effect.
 */
using UnityEngine;

namespace Engine.Sound
{
    public interface ISoundObject
    {
        bool isBGM { get; }
        bool isSE { get; }
    }
}
