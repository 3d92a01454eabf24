// Stand-in for the Unity engine: a UI checkbox; setting isOn raises onValueChanged when it changes, as in Unity.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Toggle : Selectable
	{
		[SerializeField]
		bool m_IsOn;
		[SerializeField]
		UnityEvent<bool> m_OnValueChanged = new UnityEvent<bool>();

		public UnityEvent<bool> onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value)
				{
					return;
				}
				m_IsOn = value;
				m_OnValueChanged.Invoke(m_IsOn);
			}
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData != null && eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			if (!IsActive() || !IsInteractable())
			{
				return;
			}
			isOn = !isOn;
		}
	}
}
