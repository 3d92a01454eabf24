// Stand-in for the Unity engine: a UI button; the host clicks it with OnPointerClick (or onClick.Invoke()).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Button : Selectable
	{
		[SerializeField]
		UnityEvent m_OnClick = new UnityEvent();

		public UnityEvent onClick
		{
			get { return m_OnClick; }
			set { m_OnClick = value; }
		}

		// As in Unity: only an active, interactable button raises onClick, and only for the left button.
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
			m_OnClick.Invoke();
		}
	}
}
