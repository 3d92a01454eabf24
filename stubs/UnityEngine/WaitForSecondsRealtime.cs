// Stand-in for the Unity engine: waits a number of unscaled seconds in a coroutine.
namespace UnityEngine
{
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float m_waitUntil = -1f;

		public WaitForSecondsRealtime(float time)
		{
			waitTime = time;
		}

		public float waitTime { get; set; }

		public override bool keepWaiting
		{
			get
			{
				if (m_waitUntil < 0f)
				{
					m_waitUntil = Time.realtimeSinceStartup + waitTime;
				}
				if (Time.realtimeSinceStartup < m_waitUntil)
				{
					return true;
				}
				m_waitUntil = -1f;
				return false;
			}
		}
	}
}
