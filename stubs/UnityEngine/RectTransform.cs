// Stand-in for the Unity engine: the Transform of a UI element, placed by anchors, pivot and size in its parent's rect.
namespace UnityEngine
{
	/// <summary>
	/// Stores localPosition and derives anchoredPosition and rect from the parent's rect. A parent
	/// that is not a RectTransform counts as an empty rect at the origin.
	/// </summary>
	public sealed class RectTransform : Transform
	{
		internal Vector2 m_anchorMin = new Vector2(0.5f, 0.5f);
		internal Vector2 m_anchorMax = new Vector2(0.5f, 0.5f);
		internal Vector2 m_pivot = new Vector2(0.5f, 0.5f);
		internal Vector2 m_sizeDelta = new Vector2(100f, 100f);

		internal RectTransform()
		{
		}

		public Vector2 anchorMin
		{
			get { return m_anchorMin; }
			set { Keep(() => m_anchorMin = value); }
		}

		public Vector2 anchorMax
		{
			get { return m_anchorMax; }
			set { Keep(() => m_anchorMax = value); }
		}

		public Vector2 pivot
		{
			get { return m_pivot; }
			set { Keep(() => m_pivot = value); }
		}

		public Vector2 sizeDelta
		{
			get { return m_sizeDelta; }
			set { m_sizeDelta = value; }
		}

		// Keeps anchoredPosition while the anchors or pivot change.
		void Keep(System.Action change)
		{
			Vector2 anchored = anchoredPosition;
			change();
			anchoredPosition = anchored;
		}

		Rect ParentRect
		{
			get
			{
				RectTransform parentRect = m_parent as RectTransform;
				return parentRect != null ? parentRect.rect : new Rect(0f, 0f, 0f, 0f);
			}
		}

		// The point of the parent's rect that anchoredPosition is measured from.
		Vector2 AnchorReference
		{
			get
			{
				Rect p = ParentRect;
				float ax = m_anchorMin.x + (m_anchorMax.x - m_anchorMin.x) * m_pivot.x;
				float ay = m_anchorMin.y + (m_anchorMax.y - m_anchorMin.y) * m_pivot.y;
				return new Vector2(p.xMin + p.width * ax, p.yMin + p.height * ay);
			}
		}

		public Vector2 anchoredPosition
		{
			get
			{
				Vector2 reference = AnchorReference;
				return new Vector2(m_localPosition.x - reference.x, m_localPosition.y - reference.y);
			}
			set
			{
				Vector2 reference = AnchorReference;
				m_localPosition = new Vector3(value.x + reference.x, value.y + reference.y, m_localPosition.z);
			}
		}

		public Rect rect
		{
			get
			{
				Rect p = ParentRect;
				float w = p.width * (m_anchorMax.x - m_anchorMin.x) + m_sizeDelta.x;
				float h = p.height * (m_anchorMax.y - m_anchorMin.y) + m_sizeDelta.y;
				return new Rect(-m_pivot.x * w, -m_pivot.y * h, w, h);
			}
		}
	}
}
