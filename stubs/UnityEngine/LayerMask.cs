// Stand-in for the Unity engine: layer names (Unity's built-in ones and those the host sets with PlayerLoop.SetLayerName).
namespace UnityEngine
{
	public struct LayerMask
	{
		internal static string[] s_names = new string[32];

		internal static void ResetNames()
		{
			s_names = new string[32];
			s_names[0] = "Default";
			s_names[1] = "TransparentFX";
			s_names[2] = "Ignore Raycast";
			s_names[4] = "Water";
			s_names[5] = "UI";
		}

		static LayerMask()
		{
			ResetNames();
		}

		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < s_names.Length; i++)
			{
				if (s_names[i] == layerName)
				{
					return i;
				}
			}
			return -1;
		}
	}
}
