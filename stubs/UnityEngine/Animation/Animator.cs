// Stand-in for the Unity engine: keeps its parameters, speed and current state as set; plays nothing and makes no transitions.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		static uint[] s_crcTable;

		[SerializeField]
		RuntimeAnimatorController m_Controller;
		float m_Speed = 1f;
		// Play state, not saved with the object: a clone (other instance id) starts afresh, as in Unity.
		int m_StateOwner;
		string m_State;
		Dictionary<string, float> m_Floats;
		Dictionary<string, int> m_Ints;
		Dictionary<string, bool> m_Bools;

		void ResetState()
		{
			m_StateOwner = GetInstanceID();
			m_State = null;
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
