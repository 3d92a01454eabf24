// Stand-in for the Unity engine: UnityEngine.Random, a seeded xorshift128 generator whose State can be read and restored.
using System;

namespace UnityEngine
{
	public static class Random
	{
		[Serializable]
		public struct State
		{
			[SerializeField]
			internal uint s0;
			[SerializeField]
			internal uint s1;
			[SerializeField]
			internal uint s2;
			[SerializeField]
			internal uint s3;
		}

		static State s_state = Seeded(Environment.TickCount);

		public static State state
		{
			get { return s_state; }
			set { s_state = value; }
		}

		static State Seeded(int seed)
		{
			State s = new State();
			s.s0 = (uint)seed;
			s.s1 = s.s0 * 1812433253u + 1u;
			s.s2 = s.s1 * 1812433253u + 1u;
			s.s3 = s.s2 * 1812433253u + 1u;
			return s;
		}

		public static void InitState(int seed)
		{
			s_state = Seeded(seed);
		}

		static uint Next()
		{
			uint t = s_state.s0 ^ (s_state.s0 << 11);
			s_state.s0 = s_state.s1;
			s_state.s1 = s_state.s2;
			s_state.s2 = s_state.s3;
			s_state.s3 = s_state.s3 ^ (s_state.s3 >> 19) ^ t ^ (t >> 8);
			return s_state.s3;
		}

		// In [0, 1], both ends included, as in Unity.
		public static float value
		{
			get { return (Next() & 0x7FFFFFu) / 8388607f; }
		}

		// Min and max both included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// Max excluded; returns min when the range is empty.
		public static int Range(int min, int max)
		{
			if (min == max)
			{
				return min;
			}
			if (max < min)
			{
				return min - (int)(Next() % (uint)(min - max));
			}
			return min + (int)(Next() % (uint)(max - min));
		}

	}
}
