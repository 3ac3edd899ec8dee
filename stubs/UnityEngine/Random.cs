// Stands in for UnityEngine.Random (the engine's global random numbers).
using System;

namespace UnityEngine
{
	public static class Random
	{
		private static System.Random _random = new System.Random();

		public static int seed { set { _random = new System.Random(value); } }

		// Between 0 and 1, both included.
		public static float value { get { return (float)(_random.Next(0, 16777217) / 16777216.0); } }

		// min included, max excluded; max == min gives min; max < min gives (max, min].
		public static int Range(int min, int max)
		{
			if (max == min) return min;
			return max > min ? _random.Next(min, max) : _random.Next(max + 1, min + 1);
		}

		// Both ends included.
		public static float Range(float min, float max) { return min + (max - min) * value; }

		public static Vector2 insideUnitCircle
		{
			get
			{
				double angle = _random.NextDouble() * 2.0 * Math.PI, r = Math.Sqrt(_random.NextDouble());
				return new Vector2((float)(r * Math.Cos(angle)), (float)(r * Math.Sin(angle)));
			}
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 v;
				do
				{
					v = new Vector3((float)(_random.NextDouble() * 2 - 1), (float)(_random.NextDouble() * 2 - 1), (float)(_random.NextDouble() * 2 - 1));
				} while (v.sqrMagnitude > 1f);
				return v;
			}
		}
	}
}
