// Stand-in for the Unity engine: an object in the scene holding components and a Transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_activeSelf = true;
		internal bool m_isAsset;
		internal bool m_dontDestroyOnLoad;
		internal bool m_deferred;
		internal string m_tag = "Untagged";
		internal int m_layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			m_name = name;
			m_isAsset = PlayerLoop.s_buildingAssets > 0;
			m_transform = new Transform();
			AttachComponent(m_transform, false);
			PlayerLoop.Register(this);
		}

		// For RectTransform: swaps the plain Transform for the given one, keeping the tree.
		internal void ReplaceTransform(Transform t)
		{
			Transform old = m_transform;
			t.m_gameObject = this;
			t.m_localPosition = old.m_localPosition;
			t.m_localRotation = old.m_localRotation;
			t.m_localScale = old.m_localScale;
			t.m_parent = old.m_parent;
			t.m_children = old.m_children;
			if (old.m_parent != null)
			{
				int i = old.m_parent.m_children.IndexOf(old);
				old.m_parent.m_children[i] = t;
			}
			foreach (Transform c in t.m_children)
			{
				c.m_parent = t;
			}
			m_components[m_components.IndexOf(old)] = t;
			m_transform = t;
			old.m_destroyed = true;
		}

		public Transform transform
		{
			get { return m_transform; }
		}

		public bool activeSelf
		{
			get { return m_activeSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (m_isAsset || m_destroyed)
				{
					return false;
				}
				for (Transform t = m_transform; t != null; t = t.m_parent)
				{
					if (!t.m_gameObject.m_activeSelf)
					{
						return false;
					}
				}
				return true;
			}
		}

		public string tag
		{
			get { return m_tag; }
			// Any string is stored here, whereas Unity throws a UnityException when the tag is not
			// defined in its tag list.
			set { m_tag = value; }
		}

		public int layer
		{
			get { return m_layer; }
			// Any int is stored here, whereas Unity accepts only layers 0 to 31 and logs an error
			// for any other value.
			set { m_layer = value; }
		}

		public bool CompareTag(string tag)
		{
			return m_tag == tag;
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value)
			{
				return;
			}
			bool wasActive = activeInHierarchy;
			m_activeSelf = value;
			bool isActive = activeInHierarchy;
			if (wasActive != isActive)
			{
				PlayerLoop.ActivationChanged(this, isActive);
			}
		}

		internal void AttachComponent(Component c, bool runCallbacks)
		{
			c.m_gameObject = this;
			c.m_name = m_name;
			m_components.Add(c);
			if (runCallbacks && activeInHierarchy)
			{
				PlayerLoop.Activate(c);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(RectTransform) || typeof(Transform).IsAssignableFrom(componentType))
			{
				if (!(m_transform is RectTransform) && componentType == typeof(RectTransform))
				{
					ReplaceTransform(new RectTransform());
				}
				return m_transform;
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			AttachComponent(c, true);
			return c;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		internal Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			Collect(this, typeof(T), list);
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, Type type, List<T> list)
		{
			foreach (Component c in go.m_components)
			{
				if (!c.m_destroyed && type.IsInstanceOfType(c))
				{
					list.Add((T)(object)c);
				}
			}
		}

		static void CollectInChildren<T>(GameObject go, Type type, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !go.activeInHierarchy)
			{
				return;
			}
			Collect(go, type, list);
			foreach (Transform child in go.m_transform.m_children)
			{
				if (!child.m_gameObject.m_destroyed)
				{
					CollectInChildren(child.m_gameObject, type, includeInactive, list);
				}
			}
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		internal T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			GetComponentsInChildren(includeInactive, list);
			return list.ToArray();
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			if (m_isAsset)
			{
				includeInactive = true;
			}
			CollectInChildren(this, typeof(T), includeInactive, results);
		}

		public T GetComponentInParent<T>()
		{
			T[] all = GetComponentsInParent<T>();
			return all.Length > 0 ? all[0] : default(T);
		}

		internal T[] GetComponentsInParent<T>()
		{
			List<T> list = new List<T>();
			for (Transform t = m_transform; t != null; t = t.m_parent)
			{
				if (t.m_gameObject.activeInHierarchy || m_isAsset)
				{
					Collect(t.m_gameObject, typeof(T), list);
				}
			}
			return list.ToArray();
		}

	}
}
