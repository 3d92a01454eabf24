// Stand-in for the Unity engine: base of what a coroutine can wait on.
namespace UnityEngine
{
	public class YieldInstruction
	{
	}
}
