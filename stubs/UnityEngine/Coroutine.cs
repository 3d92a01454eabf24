// Stand-in for the Unity engine: a running coroutine (a stack of nested enumerators).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal object m_waitingOn;
		internal float m_resumeTime;
		internal int m_lastStepFrame = -1;
		internal bool m_done;
		internal bool m_stopped;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_owner = owner;
			m_stack.Push(routine);
		}
	}
}
