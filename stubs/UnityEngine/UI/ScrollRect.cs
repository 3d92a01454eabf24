// Stand-in for the Unity engine: a scroll view; the game moves its content itself.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour
	{
		[SerializeField]
		RectTransform m_Content;

		public RectTransform content
		{
			get { return m_Content; }
			set { m_Content = value; }
		}
	}
}
