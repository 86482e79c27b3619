/*
 * Character roles starting at 1: hero, mob and target.
 */
using UnityEngine;

namespace Game.Bacon.Type
{
	public enum CharacterType 
	{
		Hero = 1,
		Mob = 2,
		Target = 3,
	}
}
