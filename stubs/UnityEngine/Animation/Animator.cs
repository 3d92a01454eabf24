// Stand-in for the Unity engine: keeps its parameters and speed as set; plays its controller's states as time passes
// (after the scripts' Update, as Unity does): takes the controller's transitions, consuming triggers, and fires the
// events of the clip a state plays on the object's scripts. Enabled again (the object reactivated) it starts over in the default state.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		static uint[] s_crcTable;
		static List<Animator> s_enabled = new List<Animator>();

		[SerializeField]
		RuntimeAnimatorController m_Controller;
		float m_Speed = 1f;
		// Play state, not saved with the object: a clone (other instance id) starts afresh, as in Unity.
		int m_StateOwner;
		string m_State;
		float m_StateTime;
		Dictionary<string, float> m_Floats;
		Dictionary<string, int> m_Ints;
		Dictionary<string, bool> m_Bools;

		void ResetState()
		{
			m_StateOwner = GetInstanceID();
			m_State = null;
			m_StateTime = 0f;
			m_Floats = new Dictionary<string, float>();
			m_Ints = new Dictionary<string, int>();
			m_Bools = new Dictionary<string, bool>();
		}

		Dictionary<string, float> Floats
		{
			get
			{
				if (m_StateOwner != GetInstanceID())
				{
					ResetState();
				}
				return m_Floats;
			}
		}

		Dictionary<string, int> Ints
		{
			get
			{
				if (m_StateOwner != GetInstanceID())
				{
					ResetState();
				}
				return m_Ints;
			}
		}

		Dictionary<string, bool> Bools
		{
			get
			{
				if (m_StateOwner != GetInstanceID())
				{
					ResetState();
				}
				return m_Bools;
			}
		}

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return m_Controller; }
			set
			{
				m_Controller = value;
				ResetState();
			}
		}

		public AnimatorControllerParameter[] parameters
		{
			get { return m_Controller != null ? m_Controller.parameters : new AnimatorControllerParameter[0]; }
		}

		public int parameterCount
		{
			get { return parameters.Length; }
		}

		public float speed
		{
			get { return m_Speed; }
			set { m_Speed = value; }
		}

		AnimatorControllerParameter FindParameter(string name)
		{
			foreach (AnimatorControllerParameter p in parameters)
			{
				if (p.name == name)
				{
					return p;
				}
			}
			return null;
		}

		public void SetFloat(string name, float value)
		{
			Floats[name] = value;
		}

		public float GetFloat(string name)
		{
			float value;
			if (Floats.TryGetValue(name, out value))
			{
				return value;
			}
			AnimatorControllerParameter p = FindParameter(name);
			return p != null ? p.defaultFloat : 0f;
		}

		public void SetInteger(string name, int value)
		{
			Ints[name] = value;
		}

		public int GetInteger(string name)
		{
			int value;
			if (Ints.TryGetValue(name, out value))
			{
				return value;
			}
			AnimatorControllerParameter p = FindParameter(name);
			return p != null ? p.defaultInt : 0;
		}

		public void SetBool(string name, bool value)
		{
			Bools[name] = value;
		}

		public bool GetBool(string name)
		{
			bool value;
			if (Bools.TryGetValue(name, out value))
			{
				return value;
			}
			AnimatorControllerParameter p = FindParameter(name);
			return p != null && p.defaultBool;
		}

		// A trigger stays set until reset: no transition consumes it here.
		public void SetTrigger(string name)
		{
			Bools[name] = true;
		}

		public void ResetTrigger(string name)
		{
			Bools[name] = false;
		}

		public void Play(string stateName)
		{
			if (m_StateOwner != GetInstanceID())
			{
				ResetState();
			}
			m_State = stateName;
			m_StateTime = 0f;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			if (m_StateOwner != GetInstanceID())
			{
				ResetState();
			}
			string state = m_State ?? (m_Controller != null ? m_Controller.defaultState : "");
			return new AnimatorStateInfo(state ?? "");
		}

		void OnEnable()
		{
			if (m_StateOwner == GetInstanceID())
			{
				m_State = null;
				m_StateTime = 0f;
			}
			if (!s_enabled.Contains(this))
			{
				s_enabled.Add(this);
			}
		}

		void OnDisable()
		{
			s_enabled.Remove(this);
		}

		// Advances every enabled animator by the frame's time (the engine's frame loop calls this after Update).
		internal static void UpdateAll(float deltaTime)
		{
			foreach (Animator animator in s_enabled.ToArray())
			{
				if (animator.m_destroyed || !animator.isActiveAndEnabled)
				{
					s_enabled.Remove(animator);
					continue;
				}
				animator.Advance(deltaTime * animator.m_Speed);
			}
		}

		string CurrentState
		{
			get
			{
				if (m_StateOwner != GetInstanceID())
				{
					ResetState();
				}
				return m_State ?? (m_Controller != null ? m_Controller.defaultState : "") ?? "";
			}
		}

		AnimationClip Clip(string state)
		{
			foreach (AnimationClip clip in m_Controller.animationClips)
			{
				if (clip != null && clip.name == state)
				{
					return clip;
				}
			}
			return null;
		}

		// One transition at most, then the state's clip plays on; its events between the old and the new time fire.
		void Advance(float dt)
		{
			if (m_Controller == null)
			{
				return;
			}
			string state = CurrentState;
			AnimationClip clip = Clip(state);
			foreach (AnimatorControllerTransition t in m_Controller.transitions)
			{
				if (t.from != "" && t.from != state)
				{
					continue;
				}
				AnimatorControllerParameter p = t.parameter != null ? FindParameter(t.parameter) : null;
				bool isTrigger = p != null && p.type == AnimatorControllerParameterType.Trigger;
				bool take;
				if (t.parameter == null)
				{
					// exit time (not from any state)
					take = t.from != "" && m_StateTime >= (clip != null ? clip.length : 0f);
				}
				else if (isTrigger)
				{
					take = GetBool(t.parameter);
					if (take)
					{
						Bools[t.parameter] = false;
					}
				}
				else
				{
					// from any state on a bool: not again into the state it is in
					take = GetBool(t.parameter) == t.value && !(t.from == "" && t.to == state);
				}
				if (take)
				{
					Play(t.to);
					state = t.to;
					clip = Clip(state);
					break;
				}
			}
			float from = m_StateTime;
			m_StateTime += dt;
			if (clip == null)
			{
				return;
			}
			FireEvents(clip, from, m_StateTime, state);
			if (clip.isLooping && clip.length > 0f)
			{
				while (m_StateTime >= clip.length && m_State == state)
				{
					m_StateTime -= clip.length;
					FireEvents(clip, 0f, m_StateTime, state);
				}
			}
		}

		void FireEvents(AnimationClip clip, float from, float to, string state)
		{
			foreach (AnimationEvent e in clip.events)
			{
				if (e.time >= from && e.time < to && !m_destroyed && isActiveAndEnabled && CurrentState == state)
				{
					SendEvent(e);
				}
			}
		}

		// As Unity: the method of that name on each script of the object, with the event's parameter if it takes one.
		void SendEvent(AnimationEvent e)
		{
			bool received = false;
			foreach (Component c in gameObject.GetComponents<MonoBehaviour>())
			{
				for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					MethodInfo method = null;
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (m.Name == e.functionName && m.GetParameters().Length <= 1)
						{
							method = m;
							break;
						}
					}
					if (method == null)
					{
						continue;
					}
					received = true;
					object[] args = new object[0];
					if (method.GetParameters().Length == 1)
					{
						Type pt = method.GetParameters()[0].ParameterType;
						args = new object[] { pt == typeof(int) ? e.intParameter : pt == typeof(float) ? e.floatParameter : pt == typeof(string) ? (object)e.stringParameter : e };
					}
					try
					{
						method.Invoke(c, args);
					}
					catch (TargetInvocationException ex)
					{
						Debug.LogException(ex.InnerException ?? ex);
					}
					break;
				}
			}
			if (!received)
			{
				Debug.LogError("'" + name + "' AnimationEvent '" + e.functionName + "' has no receiver! Are you missing a component?");
			}
		}

		// CRC-32 of the name, as Unity computes it.
		public static int StringToHash(string name)
		{
			if (s_crcTable == null)
			{
				uint[] table = new uint[256];
				for (uint i = 0; i < 256; i++)
				{
					uint c = i;
					for (int k = 0; k < 8; k++)
					{
						c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					}
					table[i] = c;
				}
				s_crcTable = table;
			}
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
			{
				crc = s_crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			}
			return (int)(crc ^ 0xFFFFFFFFu);
		}
	}
}
