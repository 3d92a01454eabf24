// Stand-in for the Unity engine: a shader, known by its name.
namespace UnityEngine
{
	public sealed class Shader : Object
	{
		Shader()
		{
		}

		public static Shader Find(string name)
		{
			Shader shader = new Shader();
			shader.name = name;
			return shader;
		}
	}
}
