// Stand-in for the Unity engine: a UI dropdown; keeps its options and value, shows the value in captionText, raises onValueChanged.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	/// <summary>
	/// Keeps its options and value, and shows the chosen option's text in captionText.
	/// </summary>
	public class Dropdown : Selectable
	{
		public class OptionData
		{
			[SerializeField]
			string m_Text;
			[SerializeField]
			Sprite m_Image;

			public OptionData()
			{
			}

			public OptionData(string text)
			{
				m_Text = text;
			}

			public OptionData(Sprite image)
			{
				m_Image = image;
			}

			public OptionData(string text, Sprite image)
			{
				m_Text = text;
				m_Image = image;
			}

			public string text
			{
				get { return m_Text; }
				set { m_Text = value; }
			}

			public Sprite image
			{
				get { return m_Image; }
				set { m_Image = value; }
			}
		}

		[SerializeField]
		Text m_CaptionText;
		[SerializeField]
		List<OptionData> m_Options = new List<OptionData>();
		[SerializeField]
		int m_Value;
		[SerializeField]
		UnityEvent<int> m_OnValueChanged = new UnityEvent<int>();

		public Text captionText
		{
			get { return m_CaptionText; }
			set { m_CaptionText = value; RefreshShownValue(); }
		}

		public List<OptionData> options
		{
			get { return m_Options; }
			set { m_Options = value; RefreshShownValue(); }
		}

		public UnityEvent<int> onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		// As in Unity: ignored while there are no options or when unchanged; clamped to the options.
		public int value
		{
			get { return m_Value; }
			set
			{
				if (value == m_Value || m_Options.Count == 0)
				{
					return;
				}
				m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
				RefreshShownValue();
				m_OnValueChanged.Invoke(m_Value);
			}
		}

		public void RefreshShownValue()
		{
			if (m_CaptionText == null)
			{
				return;
			}
			// A value past the end of the options shows an empty caption here, unlike Unity, which
			// clamps and shows the last option.
			m_CaptionText.text = m_Options.Count > 0 && m_Value >= 0 && m_Value < m_Options.Count ? m_Options[m_Value].text ?? "" : "";
		}
	}
}
