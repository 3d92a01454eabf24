// Stand-in for the Unity engine: a loaded scene, known by its name.
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		string m_name;

		internal Scene(string name)
		{
			m_name = name;
		}

		public string name
		{
			get { return m_name ?? ""; }
		}
	}
}
