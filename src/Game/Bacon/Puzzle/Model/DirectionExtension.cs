/*
 * Provides one shared list of the four grid directions, ordered left, right, up, down.
 */
using System.Collections.Generic;

namespace Game.Bacon.Puzzle.Model
{
	public static class DirectionExtension
	{
		public static List<Direction> directionList = new List<Direction>()
		{
			Direction.Left,
			Direction.Right,
			Direction.Up,
			Direction.Down,
		};
	}
}
