// Stand-in for the Unity engine: how a canvas scales with the screen; keeps its settings.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class CanvasScaler : UIBehaviour
	{
		[SerializeField]
		Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
		[SerializeField]
		float m_MatchWidthOrHeight = 0f;

		public Vector2 referenceResolution
		{
			get { return m_ReferenceResolution; }
			set { m_ReferenceResolution = value; }
		}

		public float matchWidthOrHeight
		{
			get { return m_MatchWidthOrHeight; }
			set { m_MatchWidthOrHeight = value; }
		}
	}
}
