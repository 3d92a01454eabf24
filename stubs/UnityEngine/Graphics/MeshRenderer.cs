// Stand-in for the Unity engine: draws a mesh; keeps what is set on it.
namespace UnityEngine
{
	public sealed class MeshRenderer : Renderer
	{
	}
}
