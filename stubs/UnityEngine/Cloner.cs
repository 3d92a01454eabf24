// Stand-in for the Unity engine: Instantiate, cloning objects the way Unity's serialization copies them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const int C_MAX_DEPTH = 10;
		static readonly object s_noCopy = new object();

		internal static Object Clone(Object original, Transform parent)
		{
			if (ReferenceEquals(original, null) || original.m_destroyed)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject sourceGo = original as GameObject;
			if (sourceGo == null && original is Component)
			{
				sourceGo = ((Component)original).m_gameObject;
			}
			if (sourceGo == null)
			{
				Object copy = NewInstance(original.GetType()) as Object;
				CopyFields(original, copy, new Dictionary<Object, Object>(), 0);
				copy.m_name = original.m_name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject result = PlayerLoop.Deferred(() =>
			{
				GameObject root = CloneTree(sourceGo, map);
				root.m_name = sourceGo.m_name + "(Clone)";
				foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
				{
					if (pair.Key is Component && !(pair.Key is Transform))
					{
						CopyFields(pair.Key, pair.Value, map, 0);
					}
				}
				Transform t = root.m_transform;
				if (parent != null)
				{
					t.SetParent(parent, false);
				}
				else if (sourceGo.m_transform.m_parent != null)
				{
					t.position = sourceGo.m_transform.position;
					t.rotation = sourceGo.m_transform.rotation;
				}
				return root;
			});
			return original is GameObject ? result : map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.m_name);
			map[source] = go;
			go.m_activeSelf = source.m_activeSelf;
			go.m_tag = source.m_tag;
			go.m_layer = source.m_layer;
			Transform st = source.m_transform;
			if (st is RectTransform)
			{
				go.ReplaceTransform(new RectTransform());
				RectTransform src = (RectTransform)st;
				RectTransform dst = (RectTransform)go.m_transform;
				dst.m_anchorMin = src.m_anchorMin;
				dst.m_anchorMax = src.m_anchorMax;
				dst.m_pivot = src.m_pivot;
				dst.m_sizeDelta = src.m_sizeDelta;
			}
			Transform t = go.m_transform;
			t.m_localPosition = st.m_localPosition;
			t.m_localRotation = st.m_localRotation;
			t.m_localScale = st.m_localScale;
			map[st] = t;
			foreach (Component c in source.m_components)
			{
				if (c is Transform || c.m_destroyed)
				{
					continue;
				}
				Component copy = (Component)NewInstance(c.GetType());
				go.AttachComponent(copy, false);
				map[c] = copy;
			}
			foreach (Transform child in st.m_children)
			{
				if (child.m_gameObject.m_destroyed)
				{
					continue;
				}
				GameObject childCopy = CloneTree(child.m_gameObject, map);
				childCopy.m_transform.m_parent = t;
				t.m_children.Add(childCopy.m_transform);
			}
			return go;
		}

		static object NewInstance(Type type)
		{
			if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				return Activator.CreateInstance(type, true);
			}
			object o = RuntimeHelpers.GetUninitializedObject(type);
			if (o is Object)
			{
				((Object)o).NewId();
			}
			return o;
		}

		static bool IsEngine(Type t)
		{
			return t.Assembly == typeof(Object).Assembly;
		}

		static bool HasAttribute(FieldInfo f, string name)
		{
			foreach (object a in f.GetCustomAttributes(false))
			{
				if (a.GetType().Name == name)
				{
					return true;
				}
			}
			return false;
		}

		// Which field types Unity's serialization keeps (for the game's own classes).
		static bool IsSerializableType(Type t, bool inCollection)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
			{
				return true;
			}
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t == typeof(object))
			{
				return false;
			}
			if (t.IsArray)
			{
				return !inCollection && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), true);
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				return !inCollection && IsSerializableType(t.GetGenericArguments()[0], true);
			}
			if (t.IsGenericType)
			{
				return false;
			}
			// Every value type counts as serializable here, so a struct field is kept even without
			// [Serializable], where Unity keeps only structs marked [Serializable] and the
			// engine's own structs.
			return t.IsValueType || IsEngine(t) || t.IsDefined(typeof(SerializableAttribute), false);
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = src.GetType(); t != null && t != typeof(Object); t = t.BaseType)
			{
				if (t == typeof(Behaviour))
				{
					((Behaviour)dst).m_enabled = ((Behaviour)src).m_enabled;
					continue;
				}
				if (t == typeof(Component) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(object))
				{
					continue;
				}
				bool engine = IsEngine(t);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false) && !engine)
					{
						continue;
					}
					if (!engine)
					{
						// Only public or [SerializeField] fields pass, so a private
						// [SerializeReference] field is not copied, though Unity serializes it;
						// fields of interface or abstract type are dropped as well.
						if (f.IsInitOnly || !(f.IsPublic || HasAttribute(f, "SerializeField")) || !IsSerializableType(f.FieldType, false))
						{
							continue;
						}
					}
					object value = CopyValue(f.GetValue(src), f.FieldType, map, engine, depth);
					if (value != s_noCopy)
					{
						f.SetValue(dst, value);
					}
				}
			}
		}

		static object CopyValue(object value, Type declared, Dictionary<Object, Object> map, bool engine, int depth)
		{
			if (value == null)
			{
				if (engine || depth >= C_MAX_DEPTH || typeof(Object).IsAssignableFrom(declared) || declared == typeof(string))
				{
					return null;
				}
				// Unity's serialization never leaves a list, array or serializable class null.
				if (declared.IsArray)
				{
					return Array.CreateInstance(declared.GetElementType(), 0);
				}
				if (!declared.IsAbstract && declared.GetConstructor(Type.EmptyTypes) != null)
				{
					return Activator.CreateInstance(declared);
				}
				return null;
			}
			Object obj = value as Object;
			if (obj != null || value is Object)
			{
				Object mapped;
				return map.TryGetValue((Object)value, out mapped) ? mapped : value;
			}
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string)
			{
				return value;
			}
			if (value is Delegate)
			{
				return s_noCopy;
			}
			if (depth >= C_MAX_DEPTH)
			{
				return engine ? value : null;
			}
			if (type.IsArray)
			{
				Array source = (Array)value;
				Type elementType = type.GetElementType();
				List<object> items = new List<object>();
				foreach (object item in source)
				{
					object copy = CopyValue(item, elementType, map, engine, depth + 1);
					if (copy != s_noCopy)
					{
						items.Add(copy);
					}
				}
				Array result = Array.CreateInstance(elementType, items.Count);
				for (int i = 0; i < items.Count; i++)
				{
					result.SetValue(items[i], i);
				}
				return result;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type elementType = type.GetGenericArguments()[0];
				IList result = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
				{
					object copy = CopyValue(item, elementType, map, engine, depth + 1);
					if (copy != s_noCopy)
					{
						result.Add(copy);
					}
				}
				return result;
			}
			if (type.IsValueType)
			{
				// The struct is copied whole, with its non-serialized fields too, where Unity
				// copies only the serialized fields of a [Serializable] struct.
				return value;
			}
			if (IsEngine(type) || type.IsDefined(typeof(SerializableAttribute), false) && !type.IsGenericType)
			{
				object copy = NewInstance(type);
				CopyFields(value, copy, map, depth + 1);
				return copy;
			}
			return engine ? value : s_noCopy;
		}
	}
}
