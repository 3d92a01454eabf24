// Stand-in for the Unity engine: the running player (platform, data folder, quit).
using System;
using System.IO;
using System.Globalization;

namespace UnityEngine
{
	public static class Application
	{
		public static int targetFrameRate = -1;

		public static bool isEditor
		{
			get { return false; }
		}

		public static RuntimePlatform platform
		{
			get
			{
				if (OperatingSystem.IsWindows())
				{
					return RuntimePlatform.WindowsPlayer;
				}
				if (OperatingSystem.IsMacOS())
				{
					return RuntimePlatform.OSXPlayer;
				}
				return RuntimePlatform.LinuxPlayer;
			}
		}

		// The setting GAME_DATA_DIR, else a folder under the user's home.
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(path))
				{
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "game");
				}
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static NetworkReachability internetReachability
		{
			get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
		}

		public static SystemLanguage systemLanguage
		{
			get
			{
				switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
				{
					case "en": return SystemLanguage.English;
					case "fr": return SystemLanguage.French;
					case "de": return SystemLanguage.German;
					case "it": return SystemLanguage.Italian;
					case "es": return SystemLanguage.Spanish;
				}
				return SystemLanguage.English;
			}
		}

		// Nothing is opened: the URL is logged.
		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL: " + url);
		}

		// Calls OnApplicationQuit on the scripts; the host sees PlayerLoop.QuitRequested and stops.
		public static void Quit()
		{
			if (PlayerLoop.QuitRequested)
			{
				return;
			}
			PlayerLoop.QuitRequested = true;
			foreach (Object o in PlayerLoop.FindObjects(typeof(MonoBehaviour)))
			{
				PlayerLoop.CallMagic(o, "OnApplicationQuit");
			}
		}
	}
}
