/*
 * A playing sound that can be stopped, optionally with a fade-out, and raises OnFinished with
 * itself.
 */
using UnityEngine;

namespace Engine.Sound
{
    public interface ISoundPlayer
    {
        event System.Action<ISoundPlayer> OnFinished;
        bool isBGM { get; }
        bool isSE { get; }
        void Stop();
        void Stop(float fadeoutMSec);
    }
}
