// Stand-in for the Unity engine: base of textures.
namespace UnityEngine
{
	public class Texture : Object
	{
		internal int m_width;
		internal int m_height;

		public int width
		{
			get { return m_width; }
		}

		public int height
		{
			get { return m_height; }
		}
	}
}
