// Stand-in for the Unity engine: an event of the UI controls; the host wires listeners with AddListener (Unity's scenes would).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	[Serializable]
	public class UnityEvent
	{
		readonly List<UnityAction> m_calls = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			m_calls.Add(call);
		}

		public void RemoveListener(UnityAction call)
		{
			m_calls.Remove(call);
		}

		public void RemoveAllListeners()
		{
			m_calls.Clear();
		}

		public void Invoke()
		{
			foreach (UnityAction call in m_calls.ToArray())
			{
				call();
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> m_calls = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call)
		{
			m_calls.Add(call);
		}

		public void RemoveListener(UnityAction<T0> call)
		{
			m_calls.Remove(call);
		}

		public void RemoveAllListeners()
		{
			m_calls.Clear();
		}

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in m_calls.ToArray())
			{
				call(arg0);
			}
		}
	}
}
