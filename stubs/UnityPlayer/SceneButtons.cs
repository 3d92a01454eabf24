// The start: scene buttons whose listeners the scenes set (no script field names them): the settings panel's bug report
// button and the splash screen's Download button of the update panel. `click BugReportButton`, `click DownloadButton`.
using UnityEngine;

namespace UnityPlayer
{
	public static class SceneButtons
	{
		// the settings panel's button that opens the bug report panel, and the bug report panel's Close button
		public static void Master(UISystem ui)
		{
			UIButton button = SceneButton("BugReportButton", ui.m_settingsPanel.transform);
			button.m_buttonComponent.onClick.AddListener(() => ui.m_bugReportPanel.SetVisible(true));
			SceneButton("BugReportCloseButton", ui.m_bugReportPanel.transform).m_buttonComponent.onClick.AddListener(ui.m_bugReportPanel.CloseButtonClicked);
		}

		// the update panel's Download button; the update and download panels and the error start hidden, as in the scene
		public static void Splash(SplashScreenPanel panel)
		{
			panel.m_updateAvailablePanel.m_visible = false;
			panel.m_downloadPanel.m_visible = false;
			panel.m_errorLabel.m_visible = false;
			UIButton button = SceneButton("DownloadButton", panel.m_updateAvailablePanel.transform);
			button.m_buttonComponent.onClick.AddListener(panel.DownloadButtonClicked);
		}

		static UIButton SceneButton(string name, Transform parent)
		{
			return Wiring.Fill(Wiring.Create<UIButton>(name, parent));
		}
	}
}
