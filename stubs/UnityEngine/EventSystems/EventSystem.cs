// Stand-in for the Unity engine: keeps the selected UI object and finds the UI graphics under a screen position.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> s_systems = new List<EventSystem>();

		GameObject m_CurrentSelected;
		bool m_SelectionGuard;

		public static EventSystem current
		{
			get { return s_systems.Count > 0 ? s_systems[0] : null; }
			set
			{
				s_systems.Remove(value);
				s_systems.Insert(0, value);
			}
		}

		public GameObject currentSelectedGameObject
		{
			get { return m_CurrentSelected; }
		}

		public bool alreadySelecting
		{
			get { return m_SelectionGuard; }
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			s_systems.Add(this);
		}

		protected override void OnDisable()
		{
			s_systems.Remove(this);
			base.OnDisable();
		}

		public void SetSelectedGameObject(GameObject selected)
		{
			// A call made during another selection returns silently here, where Unity logs an
			// error.
			if (m_SelectionGuard || selected == m_CurrentSelected)
			{
				return;
			}
			m_SelectionGuard = true;
			BaseEventData eventData = new BaseEventData(this);
			if (m_CurrentSelected != null)
			{
				// Only Selectable components get OnDeselect and OnSelect, where Unity sends these
				// events to every component that handles them.
				foreach (Selectable s in m_CurrentSelected.GetComponents<Selectable>())
				{
					s.OnDeselect(eventData);
				}
			}
			m_CurrentSelected = selected;
			if (m_CurrentSelected != null)
			{
				foreach (Selectable s in m_CurrentSelected.GetComponents<Selectable>())
				{
					s.OnSelect(eventData);
				}
			}
			m_SelectionGuard = false;
		}

		public bool IsPointerOverGameObject()
		{
			PointerEventData pointer = new PointerEventData(this);
			pointer.position = Input.mousePosition;
			List<RaycastResult> hits = new List<RaycastResult>();
			RaycastAll(pointer, hits);
			return hits.Count > 0;
		}

		// The raycast-target graphics whose rect holds the position, the front-most first.
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			List<Graphic> hits = new List<Graphic>();
			// Every active raycast-target graphic is tested, whether or not its canvas has a
			// raycaster, and nothing else is, where Unity asks each registered raycaster, physics
			// ones included.
			foreach (Graphic graphic in Graphic.s_active)
			{
				if (graphic != null && graphic.raycastTarget && graphic.isActiveAndEnabled && graphic.Raycast(eventData.position))
				{
					hits.Add(graphic);
				}
			}
			hits.Sort(CompareFrontFirst);
			for (int i = 0; i < hits.Count; i++)
			{
				RaycastResult result = new RaycastResult();
				result.gameObject = hits[i].gameObject;
				result.index = i;
				result.depth = hits.Count - i;
				Canvas canvas = hits[i].canvas;
				result.sortingOrder = canvas != null ? canvas.sortingOrder : 0;
				result.screenPosition = eventData.position;
				raycastResults.Add(result);
			}
		}

		static int CompareFrontFirst(Graphic a, Graphic b)
		{
			Canvas ca = a.canvas;
			Canvas cb = b.canvas;
			int oa = ca != null ? ca.sortingOrder : 0;
			int ob = cb != null ? cb.sortingOrder : 0;
			if (oa != ob)
			{
				return ob.CompareTo(oa);
			}
			return CompareDrawOrder(b.transform, a.transform);
		}

		// Order in which the hierarchy draws: parents before children, earlier siblings before later ones.
		static int CompareDrawOrder(Transform a, Transform b)
		{
			List<Transform> pathA = PathFromRoot(a);
			List<Transform> pathB = PathFromRoot(b);
			int n = Mathf.Min(pathA.Count, pathB.Count);
			for (int i = 0; i < n; i++)
			{
				if (pathA[i] != pathB[i])
				{
					if (i == 0)
					{
						return pathA[0].GetInstanceID().CompareTo(pathB[0].GetInstanceID());
					}
					return pathA[i].GetSiblingIndex().CompareTo(pathB[i].GetSiblingIndex());
				}
			}
			return pathA.Count.CompareTo(pathB.Count);
		}

		static List<Transform> PathFromRoot(Transform t)
		{
			List<Transform> path = new List<Transform>();
			for (; t != null; t = t.parent)
			{
				path.Insert(0, t);
			}
			return path;
		}
	}
}
