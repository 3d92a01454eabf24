// Stand-in for the Unity engine: base of every engine object.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_nextId = 1;
		internal int m_instanceId;
		internal string m_name = "";
		internal bool m_destroyed;

		public Object()
		{
			NewId();
		}

		public int GetInstanceID()
		{
			return m_instanceId;
		}

		internal void NewId()
		{
			// IDs here count up from 1 in creation order for every object. In Unity they are only
			// unique, and objects made at run time there get negative IDs.
			m_instanceId = s_nextId++;
		}

		public string name
		{
			get
			{
				Component c = this as Component;
				return c != null && c.m_gameObject != null ? c.m_gameObject.m_name : m_name;
			}
			set
			{
				Component c = this as Component;
				if (c != null && c.m_gameObject != null)
				{
					c.m_gameObject.m_name = value;
				}
				m_name = value;
			}
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (o == null && other != null)
			{
				return false;
			}
			return this == o;
		}

		public override int GetHashCode()
		{
			return m_instanceId;
		}

		internal bool IsAlive
		{
			get { return !m_destroyed; }
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.m_destroyed;
			bool bNull = ReferenceEquals(b, null) || b.m_destroyed;
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !ReferenceEquals(o, null) && !o.m_destroyed;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Clone(original, null);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Cloner.Clone(original, parent);
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (!obj)
			{
				return;
			}
			PlayerLoop.ScheduleDestroy(obj, t);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component)
			{
				go = ((Component)target).gameObject;
			}
			if (go != null)
			{
				go.transform.root.gameObject.m_dontDestroyOnLoad = true;
			}
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = PlayerLoop.FindObjects(type);
			Array arr = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++)
			{
				arr.SetValue(found[i], i);
			}
			return (Object[])arr;
		}
	}
}
