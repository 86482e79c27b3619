// Stand-in for UnityEngine's Random (Unity is not available here): one shared generator;
// Range(int,int) excludes max, Range(float,float) and value include both ends.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_Rng = new System.Random();

		// A float in [0, 1], both ends included.
		public static float value
		{
			get { return (float)(s_Rng.Next(0, 0x1000000 + 1) / (double)0x1000000); }
		}

		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// An int in [min, max); min when both are equal; with min > max, in (max, min].
		public static int Range(int min, int max)
		{
			if (min < max) return min + (int)(((uint)s_Rng.Next() | ((uint)s_Rng.Next(2) << 31)) % (uint)(max - min));
			if (min > max) return min - (int)(((uint)s_Rng.Next() | ((uint)s_Rng.Next(2) << 31)) % (uint)(min - max));
			return min;
		}
	}
}
