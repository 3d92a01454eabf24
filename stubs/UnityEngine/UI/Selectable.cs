// Stand-in for the Unity engine: base of the UI controls that can be selected; keyboard navigation by position as Unity's automatic mode.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		static readonly List<Selectable> s_List = new List<Selectable>();

		[SerializeField]
		bool m_Interactable = true;

		public static List<Selectable> allSelectables
		{
			get { return s_List; }
		}

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}

		/// <summary>
		/// Reads only the flag, but Unity also needs every enclosing CanvasGroup to allow
		/// interaction.
		/// </summary>
		public virtual bool IsInteractable()
		{
			return m_Interactable;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			s_List.Add(this);
		}

		protected override void OnDisable()
		{
			s_List.Remove(this);
			base.OnDisable();
		}

		public virtual void Select()
		{
			if (EventSystem.current == null || EventSystem.current.alreadySelecting)
			{
				return;
			}
			EventSystem.current.SetSelectedGameObject(gameObject);
		}

		public virtual void OnSelect(BaseEventData eventData)
		{
		}

		public virtual void OnDeselect(BaseEventData eventData)
		{
		}

		// The selectable best lying in the direction: the nearest one most in line with it.
		public Selectable FindSelectable(Vector3 dir)
		{
			dir = dir.normalized;
			Vector3 pos = transform.position;
			float maxScore = float.NegativeInfinity;
			Selectable bestPick = null;
			for (int i = 0; i < s_List.Count; ++i)
			{
				Selectable sel = s_List[i];
				if (sel == this || sel == null || !sel.IsInteractable())
				{
					continue;
				}
				// Measures from pivot to pivot, while Unity measures from the point on this
				// element's rect edge facing the direction to the other rect's centre.
				Vector3 myVector = sel.transform.position - pos;
				float dot = Vector3.Dot(dir, myVector);
				if (dot <= 0f)
				{
					continue;
				}
				float score = dot / myVector.sqrMagnitude;
				if (score > maxScore)
				{
					maxScore = score;
					bestPick = sel;
				}
			}
			return bestPick;
		}

		public virtual Selectable FindSelectableOnLeft()
		{
			return FindSelectable(transform.rotation * Vector3.left);
		}

		public virtual Selectable FindSelectableOnRight()
		{
			return FindSelectable(transform.rotation * Vector3.right);
		}

		public virtual Selectable FindSelectableOnUp()
		{
			return FindSelectable(transform.rotation * Vector3.up);
		}

		public virtual Selectable FindSelectableOnDown()
		{
			return FindSelectable(transform.rotation * Vector3.down);
		}
	}
}
