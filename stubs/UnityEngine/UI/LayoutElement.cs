// Stand-in for the Unity engine: layout sizes of a UI element (-1: not set).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class LayoutElement : UIBehaviour
	{
		[SerializeField]
		float m_PreferredWidth = -1f;

		public virtual float preferredWidth
		{
			get { return m_PreferredWidth; }
			set { m_PreferredWidth = value; }
		}
	}
}
