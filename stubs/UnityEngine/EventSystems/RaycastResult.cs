// Stand-in for the Unity engine: one UI object under a screen position.
namespace UnityEngine.EventSystems
{
	public struct RaycastResult
	{
		public GameObject gameObject;
		public int index;
		public int depth;
		public int sortingOrder;
		public Vector2 screenPosition;
	}
}
