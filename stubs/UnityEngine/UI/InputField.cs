// Stand-in for the Unity engine: a UI text entry; setting text raises onValueChanged, the host ends an edit with onEndEdit.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		[SerializeField]
		Text m_TextComponent;
		[SerializeField]
		string m_Text = "";
		[SerializeField]
		UnityEvent<string> m_OnValueChanged = new UnityEvent<string>();
		[SerializeField]
		UnityEvent<string> m_OnEndEdit = new UnityEvent<string>();
		bool m_AllowInput;

		public Text textComponent
		{
			get { return m_TextComponent; }
			set { m_TextComponent = value; }
		}

		public UnityEvent<string> onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		public UnityEvent<string> onEndEdit
		{
			get { return m_OnEndEdit; }
			set { m_OnEndEdit = value; }
		}

		// Focused from being selected until deselected, as in Unity.
		public bool isFocused
		{
			get { return m_AllowInput; }
		}

		public void ActivateInputField()
		{
			if (textComponent == null || !IsActive() || !IsInteractable())
			{
				return;
			}
			m_AllowInput = true;
		}

		// Ends the edit: raises onEndEdit with the text.
		public void DeactivateInputField()
		{
			if (!m_AllowInput)
			{
				return;
			}
			m_AllowInput = false;
			m_OnEndEdit.Invoke(m_Text);
		}

		public override void OnSelect(BaseEventData eventData)
		{
			base.OnSelect(eventData);
			ActivateInputField();
		}

		public override void OnDeselect(BaseEventData eventData)
		{
			DeactivateInputField();
			base.OnDeselect(eventData);
		}

		protected override void OnDisable()
		{
			DeactivateInputField();
			base.OnDisable();
		}

		public string text
		{
			get { return m_Text; }
			set
			{
				string newText = value ?? "";
				if (m_Text == newText)
				{
					return;
				}
				m_Text = newText;
				if (m_TextComponent != null)
				{
					m_TextComponent.text = m_Text;
				}
				m_OnValueChanged.Invoke(m_Text);
			}
		}
	}
}
