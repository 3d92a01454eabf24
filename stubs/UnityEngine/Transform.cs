// Stand-in for the Unity engine: position, rotation and scale of a GameObject, and its place in the tree.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Vector3 m_localPosition = new Vector3(0f, 0f, 0f);
		internal Quaternion m_localRotation = new Quaternion(0f, 0f, 0f, 1f);
		internal Vector3 m_localScale = new Vector3(1f, 1f, 1f);
		internal Transform m_parent;
		internal List<Transform> m_children = new List<Transform>();

		internal Transform()
		{
		}

		public Vector3 localPosition
		{
			get { return m_localPosition; }
			set { m_localPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_localRotation; }
			set { m_localRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_localScale; }
			set { m_localScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_localRotation.eulerAngles; }
			set { m_localRotation = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
			set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_parent == null ? m_localRotation : Multiply(m_parent.rotation, m_localRotation); }
			set { m_localRotation = m_parent == null ? value : Multiply(Inverse(m_parent.rotation), value); }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		internal Vector3 lossyScale
		{
			get { return m_parent == null ? m_localScale : Scale(m_parent.lossyScale, m_localScale); }
		}

		internal static Vector3 Scale(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		internal static Quaternion Inverse(Quaternion q)
		{
			float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
			return n > 0f ? new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n) : q;
		}

		internal static Quaternion Multiply(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		internal static Vector3 Rotate(Quaternion q, Vector3 v)
		{
			// v + 2w(u x v) + 2u x (u x v), u = (x, y, z)
			float cx = q.y * v.z - q.z * v.y;
			float cy = q.z * v.x - q.x * v.z;
			float cz = q.x * v.y - q.y * v.x;
			float ccx = q.y * cz - q.z * cy;
			float ccy = q.z * cx - q.x * cz;
			float ccz = q.x * cy - q.y * cx;
			return new Vector3(v.x + 2f * (q.w * cx + ccx), v.y + 2f * (q.w * cy + ccy), v.z + 2f * (q.w * cz + ccz));
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			// Scale is applied as one lossyScale before a single rotation. Under rotated parents
			// with non-uniform scale, this differs from Unity's full matrix, which can skew.
			Vector3 p = Rotate(rotation, Scale(lossyScale, point));
			return position + p;
		}

		public Vector3 TransformPoint(float x, float y, float z)
		{
			return TransformPoint(new Vector3(x, y, z));
		}

		internal Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 p = Rotate(Inverse(rotation), point - position);
			Vector3 s = lossyScale;
			return new Vector3(s.x != 0f ? p.x / s.x : 0f, s.y != 0f ? p.y / s.y : 0f, s.z != 0f ? p.z / s.z : 0f);
		}

		public Transform parent
		{
			get { return m_parent; }
		}

		internal Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_parent != null)
				{
					t = t.m_parent;
				}
				return t;
			}
		}

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			// A new parent that is this transform or one of its descendants is not refused here,
			// so it makes a loop in the tree. Unity rejects such a parent.
			if (newParent == m_parent)
			{
				return;
			}
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			bool wasActive = m_gameObject.activeInHierarchy;
			if (m_parent != null)
			{
				m_parent.m_children.Remove(this);
			}
			m_parent = newParent;
			if (newParent != null)
			{
				newParent.m_children.Add(this);
			}
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = m_parent == null ? new Vector3(1f, 1f, 1f) : m_parent.lossyScale;
				m_localScale = new Vector3(ps.x != 0f ? scale.x / ps.x : 0f, ps.y != 0f ? scale.y / ps.y : 0f, ps.z != 0f ? scale.z / ps.z : 0f);
			}
			bool isActive = m_gameObject.activeInHierarchy;
			if (wasActive != isActive)
			{
				PlayerLoop.ActivationChanged(m_gameObject, isActive);
			}
		}

		public int GetSiblingIndex()
		{
			// A root gives 0 here, whereas Unity gives its index among the scene's root objects.
			return m_parent == null ? 0 : m_parent.m_children.IndexOf(this);
		}

		public void SetSiblingIndex(int index)
		{
			if (m_parent == null)
			{
				// Roots are left where they are, whereas Unity reorders them among the scene's
				// root objects.
				return;
			}
			List<Transform> siblings = m_parent.m_children;
			siblings.Remove(this);
			if (index < 0)
			{
				index = 0;
			}
			if (index > siblings.Count)
			{
				index = siblings.Count;
			}
			siblings.Insert(index, this);
		}

		public void SetAsLastSibling()
		{
			SetSiblingIndex(int.MaxValue);
		}

		public IEnumerator GetEnumerator()
		{
			// This enumerates a copy, so reparenting children during a foreach skips none. Unity
			// walks the live list by index.
			return new List<Transform>(m_children).GetEnumerator();
		}
	}
}
