// Stand-in for the Unity engine: editor drawing helpers; nothing is drawn.
namespace UnityEngine
{
	public static class Gizmos
	{
		public static Color color { get; set; }

		public static void DrawWireSphere(Vector3 center, float radius)
		{
		}

		public static void DrawWireCube(Vector3 center, Vector3 size)
		{
		}
	}
}
