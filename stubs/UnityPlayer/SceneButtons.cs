// The start: scene buttons whose listeners the scenes set (no script field names them): the settings panel's bug report
// button and the splash screen's Download button of the update panel, with the update's status and error strings.
// `click BugReportButton`, `click DownloadButton`.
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

		// the update panel's Download button and the download's status and error strings; the update and download panels
		// and the error start hidden, as in the scene
		public static void Splash(SplashScreenPanel panel)
		{
			panel.m_downloadString = "UI/SplashScreenPanel/Download";
			panel.m_extractString = "UI/SplashScreenPanel/Extract";
			panel.m_deleteString = "UI/SplashScreenPanel/Delete";
			panel.m_copyString = "UI/SplashScreenPanel/Copy";
			panel.m_cleanupString = "UI/SplashScreenPanel/Cleanup";
			panel.m_doneString = "UI/SplashScreenPanel/Done";
			panel.m_errorString = "UI/SplashScreenPanel/Error";
			panel.m_downloadFailString = "UI/SplashScreenPanel/DownloadFail";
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
