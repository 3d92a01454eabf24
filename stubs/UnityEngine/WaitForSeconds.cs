// Stand-in for the Unity engine: waits a number of scaled-time seconds in a coroutine.
namespace UnityEngine
{
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;

		public WaitForSeconds(float seconds)
		{
			m_seconds = seconds;
		}
	}
}
