// Stand-in for the Unity engine: the state an Animator layer is in.
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		int m_Name;
		int m_Path;

		internal AnimatorStateInfo(string stateName)
		{
			m_Name = Animator.StringToHash(stateName);
			// Every state is put on "Base Layer" here, whatever its layer in Unity.
			m_Path = Animator.StringToHash("Base Layer." + stateName);
		}

		public int shortNameHash
		{
			get { return m_Name; }
		}

		public int fullPathHash
		{
			get { return m_Path; }
		}

		public bool IsName(string name)
		{
			int hash = Animator.StringToHash(name);
			return hash == m_Name || hash == m_Path;
		}
	}
}
