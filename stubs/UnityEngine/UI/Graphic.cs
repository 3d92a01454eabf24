// Stand-in for the Unity engine: a UI element that would be drawn; keeps its colour and can be hit by the EventSystem.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		internal static readonly List<Graphic> s_active = new List<Graphic>();

		[SerializeField]
		Color m_Color = Color.white;
		[SerializeField]
		bool m_RaycastTarget = true;

		public virtual Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		public virtual bool raycastTarget
		{
			get { return m_RaycastTarget; }
			set { m_RaycastTarget = value; }
		}

		public Canvas canvas
		{
			get { return GetComponentInParent<Canvas>(); }
		}

		public RectTransform rectTransform
		{
			get { return GetComponent<RectTransform>(); }
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			s_active.Add(this);
		}

		protected override void OnDisable()
		{
			s_active.Remove(this);
			base.OnDisable();
		}

		// Whether the screen point lies in this element's rect (world space is screen space on an overlay canvas).
		public virtual bool Raycast(Vector2 sp, Camera eventCamera)
		{
			RectTransform rt = rectTransform;
			if (rt == null)
			{
				return false;
			}
			Rect r = rt.rect;
			Vector3 a = rt.TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
			Vector3 b = rt.TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
			if (eventCamera != null)
			{
				a = eventCamera.WorldToScreenPoint(a);
				b = eventCamera.WorldToScreenPoint(b);
			}
			return sp.x >= Mathf.Min(a.x, b.x) && sp.x <= Mathf.Max(a.x, b.x) && sp.y >= Mathf.Min(a.y, b.y) && sp.y <= Mathf.Max(a.y, b.y);
		}

		internal bool Raycast(Vector2 sp)
		{
			Canvas c = canvas;
			Camera eventCamera = null;
			if (c != null && c.renderMode != RenderMode.ScreenSpaceOverlay)
			{
				eventCamera = c.worldCamera != null ? c.worldCamera : Camera.main;
			}
			return Raycast(sp, eventCamera);
		}
	}
}
