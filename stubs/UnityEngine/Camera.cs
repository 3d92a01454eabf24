// Stand-in for the Unity engine: a camera; nothing is drawn, it converts between screen and world with orthographic maths.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public int targetDisplay;
		public RenderTexture targetTexture;
		public TransparencySortMode transparencySortMode;

		// The first enabled camera tagged "MainCamera" in the scene.
		public static Camera main
		{
			get
			{
				foreach (Object o in PlayerLoop.FindObjects(typeof(Camera)))
				{
					Camera cam = (Camera)o;
					if (cam.enabled && cam.gameObject.CompareTag("MainCamera"))
					{
						return cam;
					}
				}
				return null;
			}
		}

		float PixelsPerUnit
		{
			get { return Screen.height / (2f * orthographicSize); }
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float ppu = PixelsPerUnit;
			Vector3 offset = new Vector3((position.x - Screen.width * 0.5f) / ppu, (position.y - Screen.height * 0.5f) / ppu, position.z);
			return transform.position + Transform.Rotate(transform.rotation, offset);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			float ppu = PixelsPerUnit;
			Vector3 local = Transform.Rotate(Transform.Inverse(transform.rotation), position - transform.position);
			return new Vector3(local.x * ppu + Screen.width * 0.5f, local.y * ppu + Screen.height * 0.5f, local.z);
		}

		// Nothing is drawn.
		public void Render()
		{
		}
	}
}
