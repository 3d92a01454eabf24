// Stand-in for the Unity engine: a UI image; keeps its sprite.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		[SerializeField]
		Sprite m_Sprite;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}
	}
}
