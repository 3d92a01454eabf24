// Stand-in for the Unity engine: a texture a camera renders into (nothing is rendered).
namespace UnityEngine
{
	public class RenderTexture : Texture
	{
		public static RenderTexture active;

		public RenderTexture(int width, int height, int depth)
		{
			m_width = width;
			m_height = height;
		}
	}
}
