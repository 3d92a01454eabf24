// The start: the saved-sessions list (SaveList, beside the debug panel) wired as the master scene's inspector sets it: its day
// slider updates the shown state; its buttons without a field load the chosen day or night (`click SaveLoadDayButton`,
// `click SaveLoadNightButton`) or play back all its nights (`click SavePlaybackAllButton`). A save is picked by its label (file name).
// And the player's application losing or getting back its focus (`pause true|false`): the scripts' OnApplicationPause.
using System.Reflection;
using UnityEngine;

namespace UnityPlayer
{
	public static partial class Levels
	{
		public static void WireSaves(UISystem ui)
		{
			SaveList list = ui.m_saveSelectList;
			list.m_slider.m_slider.onValueChanged.AddListener(f => list.UpdateStateUI());
			SceneButton(list, "SaveLoadDayButton", list.LoadDayButtonClicked);
			SceneButton(list, "SaveLoadNightButton", list.LoadNightButtonClicked);
			SceneButton(list, "SavePlaybackAllButton", list.PlaybackAllButtonClicked);
		}

		// As the player does when the application is paused (sent to the background) or resumed.
		public static void ApplicationPause(bool paused)
		{
			foreach (MonoBehaviour script in Object.FindObjectsOfType(typeof(MonoBehaviour)))
			{
				MethodInfo method = script.GetType().GetMethod("OnApplicationPause", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(bool) }, null);
				if (method != null)
				{
					method.Invoke(script, new object[] { paused });
				}
			}
		}
	}
}
