/*
 * Lists the states a map entry can be in, from cleared to disabled.
 */
using UnityEngine;

namespace Game.Bacon.Map
{
    public enum Accessibility
    {
        CLEARED,
        PLAYABLE_NEXT,
        LOCKED_NEXT,
        DISABLE,
    }
}
