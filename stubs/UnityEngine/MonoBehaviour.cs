// Stand-in for the Unity engine: base class of the game's scripts, with coroutines.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
			{
				// A null routine returns null here; Unity throws a NullReferenceException instead.
				return null;
			}
			if (m_destroyed || m_gameObject == null || !m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine coroutine = new Coroutine(this, routine);
			PlayerLoop.StartCoroutine(coroutine);
			return coroutine;
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}

	}
}
