// Stand-in for UnityEngine's Random (Unity is not available here): one shared, seedable generator;
// Range(int,int) excludes max, Range(float,float) and value include both ends.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_Rng = new System.Random();
		static int s_Seed;

		public static void InitState(int seed)
		{
			s_Seed = seed;
			s_Rng = new System.Random(seed);
		}

		public static int seed
		{
			get { return s_Seed; }
			set { InitState(value); }
		}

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

		public static Vector2 insideUnitCircle
		{
			get
			{
				float angle = value * Mathf.PI * 2f;
				float r = Mathf.Sqrt(value);
				return new Vector2(Mathf.Cos(angle) * r, Mathf.Sin(angle) * r);
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1f, 1f);
				float angle = value * Mathf.PI * 2f;
				float r = Mathf.Sqrt(1f - z * z);
				return new Vector3(Mathf.Cos(angle) * r, Mathf.Sin(angle) * r, z);
			}
		}

		public static Vector3 insideUnitSphere
		{
			get { return onUnitSphere * Mathf.Pow(value, 1f / 3f); }
		}

		public static Quaternion rotation
		{
			get { return Quaternion.Euler(value * 360f, value * 360f, value * 360f); }
		}
	}
}
