// Stand-in for the Unity engine: a data object that is not part of a scene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		internal static List<ScriptableObject> s_instances = new List<ScriptableObject>();

		public ScriptableObject()
		{
			s_instances.Add(this);
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			PlayerLoop.CallMagic(so, "Awake");
			PlayerLoop.CallMagic(so, "OnEnable");
			return so;
		}
	}
}
