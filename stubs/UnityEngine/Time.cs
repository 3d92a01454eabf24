// Stand-in for the Unity engine: frame time, advanced by PlayerLoop.RunFrame.
namespace UnityEngine
{
	public static class Time
	{
		internal static float m_time;
		internal static float m_deltaTime;
		internal static float m_unscaledTime;
		internal static float m_unscaledDeltaTime;
		internal static float m_fixedTime;
		internal static float m_realtime;
		internal static int m_frameCount;
		internal static bool m_inFixedStep;
		static float s_timeScale = 1f;

		public static float fixedDeltaTime = 0.02f;
		public static float maximumDeltaTime = 1f / 3f;

		public static float time
		{
			get { return m_inFixedStep ? m_fixedTime : m_time; }
		}

		public static float deltaTime
		{
			get { return m_inFixedStep ? fixedDeltaTime : m_deltaTime; }
		}

		public static float unscaledTime
		{
			get { return m_unscaledTime; }
		}

		public static float unscaledDeltaTime
		{
			get { return m_unscaledDeltaTime; }
		}

		public static float fixedTime
		{
			get { return m_fixedTime; }
		}

		public static float realtimeSinceStartup
		{
			get { return m_realtime; }
		}

		public static int frameCount
		{
			get { return m_frameCount; }
		}

		public static float timeScale
		{
			get { return s_timeScale; }
			set { s_timeScale = value < 0f ? 0f : value; }
		}

		internal static void Advance(float unscaledDelta)
		{
			// This moves only by the delta handed in, not by wall-clock time as in Unity, so time
			// the host spends between frames is not counted.
			m_realtime += unscaledDelta;
			m_unscaledDeltaTime = unscaledDelta;
			m_unscaledTime += unscaledDelta;
			m_deltaTime = System.Math.Min(unscaledDelta, maximumDeltaTime) * s_timeScale;
			m_time += m_deltaTime;
			m_frameCount++;
		}

		internal static void Reset()
		{
			m_time = 0f;
			m_deltaTime = 0f;
			m_unscaledTime = 0f;
			m_unscaledDeltaTime = 0f;
			m_fixedTime = 0f;
			m_realtime = 0f;
			m_frameCount = 0;
			m_inFixedStep = false;
			s_timeScale = 1f;
			fixedDeltaTime = 0.02f;
			maximumDeltaTime = 1f / 3f;
		}
	}
}
