// Stand-in for the Unity engine: a component that can be enabled or disabled.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value)
				{
					return;
				}
				m_enabled = value;
				if (m_gameObject != null && m_gameObject.activeInHierarchy && !m_destroyed)
				{
					if (value)
					{
						PlayerLoop.EnableBehaviour(this);
					}
					else
					{
						PlayerLoop.DisableBehaviour(this);
					}
				}
			}
		}

		internal bool isActiveAndEnabled
		{
			get { return m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy; }
		}
	}
}
