// Stand-in for the Unity engine: how the cursor is drawn.
namespace UnityEngine
{
	public enum CursorMode
	{
		Auto = 0,
		ForceSoftware = 1
	}
}
