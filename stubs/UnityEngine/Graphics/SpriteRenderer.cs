// Stand-in for the Unity engine: draws a sprite; here keeps its sprite, colour and flips.
namespace UnityEngine
{
	public sealed class SpriteRenderer : Renderer
	{
		[SerializeField]
		Sprite m_Sprite;
		[SerializeField]
		Color m_Color = Color.white;
		[SerializeField]
		bool m_FlipX;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		public bool flipX
		{
			get { return m_FlipX; }
			set { m_FlipX = value; }
		}
	}
}
