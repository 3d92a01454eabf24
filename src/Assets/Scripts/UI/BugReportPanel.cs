/*
 * Bug-report form that requires a subject, then takes a screenshot with itself and the settings
 * panel moved off screen. It uploads the user ID, subject, optional body, screenshot and current
 * save, if there is one, as one form POST. The send button stays disabled until the request
 * finishes. On success the panel hides, clears subject and body and shows the completion panel; on
 * failure the error text is shown.
 */
using UnityEngine;
using System.Collections;

public class BugReportPanel : UIControl
{
	public UIEditBox m_subjectEditBox;
	public UIEditBox m_bodyEditBox;
	public UIEditBox m_userIDEditBox;
	public UIButton m_sendButton;
	public UILabel m_statusLabel;

	/// <summary>
	/// Home position captured in Awake and restored after the screenshot.
	/// </summary>
	Vector2 m_anchoredPosition;

	protected override void Awake()
	{
		base.Awake();
		m_anchoredPosition = m_rectTransform.anchoredPosition;
	}

	public override void OnControlShow()
	{
		// The user ID is refilled and the status hidden each time the panel opens.
		m_userIDEditBox.SetText(PlayerProgress.GetUserID());
		m_statusLabel.SetVisible(false);
	}

	public void CloseButtonClicked()
	{
		SetVisible(false);
	}

	public void SendButtonClicked()
	{
		// Only the subject is required; the body is optional.
		if(m_subjectEditBox.GetText() == string.Empty)
		{
			m_statusLabel.SetText("Please describe the issue");
			m_statusLabel.SetVisible(true);
		}
		else
		{
			m_sendButton.SetEnabled(false);
			StartCoroutine(UploadBugReport());
		}
	}

	IEnumerator UploadBugReport()
	{
		UISystem uiSystem = UISystem.Get();
		SetAnchoredPositionRaw(new Vector2(0f,2000f));
		Vector2 settingsAnchoredPosition = uiSystem.m_settingsPanel.m_rectTransform.anchoredPosition;
		// The settings position is saved before moving, so it can be restored exactly.
		uiSystem.m_settingsPanel.SetAnchoredPositionRaw(new Vector2(0f,2000f));

		// ReadPixels should read the finished frame, so the capture waits for the end of the frame
		// after the panels have moved.
		yield return new WaitForEndOfFrame();

		int width = Screen.width;
		int height = Screen.height;
		Texture2D tex = new Texture2D(width,height,TextureFormat.RGB24,false);

		tex.ReadPixels(new Rect(0,0,width,height),0,0);
		tex.Apply();
		byte[] screenShotBytes = tex.EncodeToPNG();
		// The texture is destroyed as soon as its PNG bytes exist.
		Destroy(tex);

		SetAnchoredPositionRaw(m_anchoredPosition);
		uiSystem.m_settingsPanel.SetAnchoredPositionRaw(settingsAnchoredPosition);

		WWWForm form = new WWWForm();
		form.AddField("action","BugSubmit");
		form.AddField("buildID",GameSystem.Get().m_buildID);
		form.AddField("userID",m_userIDEditBox.GetText());
		form.AddField("bugSubject",m_subjectEditBox.GetText());

		// The save attachment and the screenshot share one generated name, with .png added for the
		// screenshot.
		string saveFileName = Util.GenerateSaveFileName(true);

		//if the player currently has something going on, bundle that
		if(GameSystem.Get().m_saveGame != null)
		{
			byte[] saveFileBytes = ProtoIO.SerializeObjectToByteArray(GameSystem.Get().m_saveGame);
			form.AddBinaryData("saveFile",saveFileBytes,saveFileName);
		}

		form.AddBinaryData("screenshot",screenShotBytes,saveFileName+".png");

		if(m_bodyEditBox.GetText() != string.Empty)
		{
			form.AddField("bugBody", m_bodyEditBox.GetText());
		}

		string url = "https://bugreports.example/cgi-bin/bugSubmit.php";
		WWW w = new WWW(url,form);

		m_statusLabel.SetText("Sending...");
		m_statusLabel.SetVisible(true);

		// Waits until the request completes.
		yield return w;

		m_sendButton.SetEnabled(true);

		if(w.error != null)
		{
			m_statusLabel.SetText(w.error);
		}
		else
		{
			SetVisible(false);
			ClearFields();
			UISystem.Get().m_bugReportSubmissionCompletePanel.SetVisible(true);
		}
	}

	public void ClearFields()
	{
		m_subjectEditBox.SetText(string.Empty);
		m_bodyEditBox.SetText(string.Empty);
	}


}
