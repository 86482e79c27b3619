/*
 * Background music tracks, numbered implicitly from 0, so inserting an entry shifts later values.
 */
namespace Game.Bacon.Sound
{
    public enum BGM
    {
        Home,
        Daily,
        BlueLagoon,
        Stress,
        Uneasy,
        Boss,
        Happiness,
        PuzzleIn,
        PuzzleOut,
        Result,
        RomancePainful,
        RomanceHappy,
        Usual,
        Sadness,
    }
}
