// Stand-in for the Unity engine: the (headless) screen; its size is what SetResolution last set.
namespace UnityEngine
{
	public static class Screen
	{
		static int s_width = 1920;
		static int s_height = 1080;

		public static bool fullScreen { get; set; }

		public static int width
		{
			get { return s_width; }
		}

		public static int height
		{
			get { return s_height; }
		}

		public static Resolution[] resolutions
		{
			get
			{
				// This is a fixed list, all at 60 Hz, whereas Unity reports the modes the display
				// supports.
				int[,] sizes = { { 1024, 768 }, { 1280, 720 }, { 1280, 800 }, { 1280, 1024 }, { 1366, 768 }, { 1440, 900 }, { 1600, 900 }, { 1680, 1050 }, { 1920, 1080 }, { 1920, 1200 } };
				Resolution[] list = new Resolution[sizes.GetLength(0)];
				for (int i = 0; i < list.Length; i++)
				{
					list[i].width = sizes[i, 0];
					list[i].height = sizes[i, 1];
					list[i].refreshRate = 60;
				}
				return list;
			}
		}

		internal static void Reset()
		{
			s_width = 1920;
			s_height = 1080;
			fullScreen = false;
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			s_width = width;
			s_height = height;
			fullScreen = fullscreen;
		}
	}
}
