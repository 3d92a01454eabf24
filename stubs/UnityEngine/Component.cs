// Stand-in for the Unity engine: a part attached to a GameObject.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_gameObject;
		internal bool m_awoken;

		public GameObject gameObject
		{
			get { return m_gameObject; }
		}

		public Transform transform
		{
			get { return m_gameObject != null ? m_gameObject.transform : null; }
		}

		public T GetComponent<T>()
		{
			return m_gameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return m_gameObject.GetComponentInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return m_gameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
		{
			m_gameObject.GetComponentsInChildren<T>(includeInactive, result);
		}

		public T GetComponentInParent<T>()
		{
			return m_gameObject.GetComponentInParent<T>();
		}
	}
}
