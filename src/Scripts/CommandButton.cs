using UnityEngine;

//a button of the radial menu: shows a command and executes it when clicked
public class CommandButton : UIButton
{
	public Color m_disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);

	public Command m_command { get; private set; }

	public void SetCommand(Command command)
	{
		m_command = command;

		if (!m_command)
		{
			SetTooltipText(string.Empty);
			return;
		}

		SetImage(m_command.m_icon);

		if (!string.IsNullOrEmpty(m_command.m_tooltip))
		{
			SetTooltipTextFromGamestringPath(m_command.m_tooltip);
		}
		else
		{
			SetTooltipText(string.Empty);
		}

		UpdateEnabledLook();
	}

	public void FrameUpdate()
	{
		if (!m_command)
		{
			return;
		}

		UpdateEnabledLook();
	}

	//a command that can't be afforded is greyed out but still takes the click, so that its error sound plays
	void UpdateEnabledLook()
	{
		if (!m_imageComponent)
		{
			return;
		}

		m_imageComponent.color = m_command.IsEnabled() ? Color.white : m_disabledColor;
	}

	public void CommandButtonClick()
	{
		if (!m_command)
		{
			return;
		}

		m_command.Execute();
	}
}
