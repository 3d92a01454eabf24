// Stand-in for the Unity engine: root of a UI tree; keeps its settings and draws nothing.
namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
		[SerializeField]
		RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
		[SerializeField]
		Camera m_Camera;
		[SerializeField]
		int m_SortingOrder;

		public RenderMode renderMode
		{
			get { return m_RenderMode; }
			set { m_RenderMode = value; }
		}

		public Camera worldCamera
		{
			get { return m_Camera; }
			set { m_Camera = value; }
		}

		public int sortingOrder
		{
			get { return m_SortingOrder; }
			set { m_SortingOrder = value; }
		}

		// No layout is computed here, so there is nothing to bring up to date.
		public static void ForceUpdateCanvases()
		{
		}
	}
}
