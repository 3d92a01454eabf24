// Stand-in for the Unity engine: pixel formats of textures.
namespace UnityEngine
{
	public enum TextureFormat
	{
		ARGB32 = 5,
		RGB24 = 3
	}
}
