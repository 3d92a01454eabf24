// Stand-in for the Unity engine: data of a UI event.
namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		readonly EventSystem m_EventSystem;

		public BaseEventData(EventSystem eventSystem)
		{
			m_EventSystem = eventSystem;
		}

		public GameObject selectedObject
		{
			get { return m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : null; }
			set
			{
				if (m_EventSystem != null)
				{
					m_EventSystem.SetSelectedGameObject(value);
				}
			}
		}
	}
}
