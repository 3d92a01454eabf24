// Stand-in for the Unity engine: what a 2D line cast hit.
namespace UnityEngine
{
	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Vector2 point { get; internal set; }
		public float fraction { get; internal set; }
		public float distance { get; internal set; }

		public Transform transform
		{
			get { return collider != null ? collider.transform : null; }
		}
	}
}
