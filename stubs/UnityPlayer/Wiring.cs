// The start: fills a component's unset component references as a scene would have them set.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace UnityPlayer
{
	public static class Wiring
	{
		// Objects a field of their type points at instead of a fresh one (the scene's systems).
		static Dictionary<Type, Component> s_shared = new Dictionary<Type, Component>();
		// The types being filled (a field of one of them is left unset, which ends cycles).
		static List<Type> s_path = new List<Type>();

		public static void Reset()
		{
			s_shared.Clear();
		}

		public static T Share<T>(T component) where T : Component
		{
			s_shared[component.GetType()] = component;
			return component;
		}

		// A GameObject under parent carrying a component of type T (with a RectTransform, as UI objects have).
		public static T Create<T>(string name, Transform parent) where T : Component
		{
			return (T)Create(typeof(T), name, parent);
		}

		public static Component Create(Type type, string name, Transform parent)
		{
			GameObject go = new GameObject(name);
			go.AddComponent<RectTransform>();
			if (parent != null)
			{
				go.transform.SetParent(parent, false);
			}
			if (typeof(Transform).IsAssignableFrom(type))
			{
				return go.transform;
			}
			return go.AddComponent(type);
		}

		// Units, effects and swarm patterns are prefabs set by hand, never made in the scene.
		static bool Fillable(FieldInfo field)
		{
			Type ft = field.FieldType;
			return !typeof(Unit).IsAssignableFrom(ft) && !typeof(VisualFX).IsAssignableFrom(ft) && !typeof(SwarmPattern).IsAssignableFrom(ft);
		}

		// Sets each unset field of a component type (public or [SerializeField]) to a fresh child object (a fresh asset
		// for a prefab), except where the type is one being filled; null strings, lists, arrays and serializable classes become empty ones.
		public static T Fill<T>(T component) where T : Component
		{
			if (component == null || s_path.Contains(component.GetType()))
			{
				return component;
			}
			s_path.Add(component.GetType());
			for (Type t = component.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (field.GetCustomAttribute<NonSerializedAttribute>() != null || field.IsInitOnly || (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null))
					{
						continue;
					}
					Type ft = field.FieldType;
					object current = field.GetValue(component);
					if (!typeof(Component).IsAssignableFrom(ft))
					{
						// as Unity's serializer leaves them: no null strings, lists or arrays
						if (current == null && ft == typeof(string))
						{
							field.SetValue(component, "");
						}
						else if (current == null && ft.IsArray)
						{
							field.SetValue(component, Array.CreateInstance(ft.GetElementType(), 0));
						}
						else if (current == null && ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
						{
							field.SetValue(component, Activator.CreateInstance(ft));
						}
						else if (current == null && ft.IsClass && !typeof(UnityEngine.Object).IsAssignableFrom(ft) && ft.GetCustomAttribute<SerializableAttribute>() != null && ft.GetConstructor(Type.EmptyTypes) != null)
						{
							field.SetValue(component, Activator.CreateInstance(ft));
						}
						continue;
					}
					if (ft.IsAbstract || s_path.Contains(ft) || (Component)current != null || !Fillable(field))
					{
						continue;
					}
					Component shared;
					if (s_shared.TryGetValue(ft, out shared))
					{
						field.SetValue(component, shared);
						continue;
					}
					if (field.Name.EndsWith("Prefab"))
					{
						field.SetValue(component, PlayerLoop.BuildAsset(() => Fill(Create(ft, field.Name, null))));
						continue;
					}
					Component value = Create(ft, field.Name, component.transform);
					field.SetValue(component, value);
					Fill(value);
				}
			}
			s_path.RemoveAt(s_path.Count - 1);
			Listen(component);
			return component;
		}

		// The scene's click listeners: button m_fooButton calls the component's FooButtonClicked (or FooButtonClick).
		static void Listen(Component component)
		{
			foreach (FieldInfo field in component.GetType().GetFields())
			{
				UIButton button = field.GetValue(component) as UIButton;
				if (button == null || button.m_buttonComponent == null || !field.Name.StartsWith("m_"))
				{
					continue;
				}
				string name = field.Name.Substring(2);
				MethodInfo method = component.GetType().GetMethod(name + "Clicked", BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance, Type.EmptyTypes)
					?? component.GetType().GetMethod(name + "Click", BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance, Type.EmptyTypes);
				if (method != null)
				{
					button.m_buttonComponent.onClick.AddListener(() => method.Invoke(component, null));
				}
			}
		}
	}
}
