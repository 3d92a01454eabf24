// Stand-in for the Unity engine: the quality levels (Unity's default list); the chosen level is kept.
namespace UnityEngine
{
	public static class QualitySettings
	{
		static readonly string[] s_names = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
		static int s_level = 5;

		public static string[] names
		{
			get { return (string[])s_names.Clone(); }
		}

		public static int GetQualityLevel()
		{
			return s_level;
		}

		public static void SetQualityLevel(int index)
		{
			SetQualityLevel(index, true);
		}

		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			if (index >= 0 && index < s_names.Length)
			{
				s_level = index;
			}
		}
	}
}
