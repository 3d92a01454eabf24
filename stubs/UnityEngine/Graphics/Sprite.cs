// Stand-in for the Unity engine: a sprite, the part of a texture that it shows.
namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		Texture2D m_Texture;
		Rect m_Rect;
		Vector2 m_Pivot;

		Sprite()
		{
		}

		public Texture2D texture
		{
			get { return m_Texture; }
		}

		public Rect rect
		{
			get { return m_Rect; }
		}

		// In pixels from the rect's corner, as in Unity.
		public Vector2 pivot
		{
			get { return m_Pivot; }
		}

		// pivot: normalized within the rect.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			Sprite sprite = new Sprite();
			sprite.m_Texture = texture;
			sprite.m_Rect = rect;
			sprite.m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			return sprite;
		}
	}
}
