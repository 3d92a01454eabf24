// Stand-in for the Unity engine: scene loading; scenes are builders the host registers (PlayerLoop.RegisterScene).
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		internal static Scene s_activeScene = new Scene("");

		public static Scene GetActiveScene()
		{
			return s_activeScene;
		}

		// As in Unity, the scene is loaded at the end of the current frame.
		public static void LoadScene(string sceneName)
		{
			LoadScene(sceneName, LoadSceneMode.Single);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			PlayerLoop.RequestScene(sceneName, mode);
		}
	}
}
