// Stand-in for the Unity engine: the key, button, mouse and touch state that the host sets for the frame (see PlayerLoop).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static HashSet<string> s_held = new HashSet<string>();
		static HashSet<string> s_prevHeld = new HashSet<string>();
		static HashSet<string> s_down = new HashSet<string>();
		static HashSet<string> s_up = new HashSet<string>();
		static Dictionary<string, float> s_axes = new Dictionary<string, float>();
		static Vector3 s_mousePosition;
		static Vector3 s_prevMousePosition;
		static Vector3 s_mouseDelta;
		static Touch[] s_touches = new Touch[0];

		internal static string KeyName(KeyCode key)
		{
			switch (key)
			{
				case KeyCode.Tab: return "tab";
				case KeyCode.Return: return "return";
				case KeyCode.Escape: return "escape";
				case KeyCode.Space: return "space";
				case KeyCode.KeypadEnter: return "enter";
				case KeyCode.RightShift: return "right shift";
				case KeyCode.LeftShift: return "left shift";
				case KeyCode.RightControl: return "right ctrl";
				case KeyCode.LeftControl: return "left ctrl";
				case KeyCode.RightAlt: return "right alt";
				case KeyCode.LeftAlt: return "left alt";
			}
			return key.ToString().ToLowerInvariant();
		}

		internal static void Set(string id, bool held)
		{
			if (held)
			{
				s_held.Add(id);
			}
			else
			{
				s_held.Remove(id);
			}
		}

		internal static void SetAxis(string axisName, float value)
		{
			s_axes[axisName] = value;
		}

		internal static void SetMousePosition(Vector3 position)
		{
			s_mousePosition = position;
		}

		internal static void SetTouches(Touch[] touches)
		{
			s_touches = touches ?? new Touch[0];
		}

		internal static void BeginFrame()
		{
			s_down.Clear();
			s_up.Clear();
			foreach (string id in s_held)
			{
				if (!s_prevHeld.Contains(id))
				{
					s_down.Add(id);
				}
			}
			foreach (string id in s_prevHeld)
			{
				if (!s_held.Contains(id))
				{
					s_up.Add(id);
				}
			}
			s_mouseDelta = s_mousePosition - s_prevMousePosition;
		}

		internal static void EndFrame()
		{
			s_prevHeld = new HashSet<string>(s_held);
			s_prevMousePosition = s_mousePosition;
		}

		internal static void Reset()
		{
			s_held.Clear();
			s_prevHeld.Clear();
			s_down.Clear();
			s_up.Clear();
			s_axes.Clear();
			s_mousePosition = new Vector3(0f, 0f, 0f);
			s_prevMousePosition = new Vector3(0f, 0f, 0f);
			s_mouseDelta = new Vector3(0f, 0f, 0f);
			s_touches = new Touch[0];
		}

		public static Vector3 mousePosition
		{
			get { return s_mousePosition; }
		}

		public static bool GetKey(KeyCode key)
		{
			return s_held.Contains("key:" + KeyName(key));
		}

		public static bool GetKey(string name)
		{
			// A name that matches no key gives false here, whereas Unity throws an
			// ArgumentException for an unknown key name.
			return s_held.Contains("key:" + name);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return s_down.Contains("key:" + KeyName(key));
		}

		public static bool GetButtonDown(string buttonName)
		{
			// A button that was never set gives false here, whereas Unity throws an
			// ArgumentException when the button is not defined in its input settings.
			return s_down.Contains("button:" + buttonName);
		}

		public static float GetAxis(string axisName)
		{
			float value;
			if (s_axes.TryGetValue(axisName, out value))
			{
				return value;
			}
			if (axisName == "Mouse X")
			{
				return s_mouseDelta.x * 0.1f;
			}
			if (axisName == "Mouse Y")
			{
				return s_mouseDelta.y * 0.1f;
			}
			// Any other axis reads 0 here, whereas Unity throws an ArgumentException for an axis
			// that is not set up.
			return 0f;
		}

		public static bool GetMouseButton(int button)
		{
			return s_held.Contains("mouse:" + button);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return s_down.Contains("mouse:" + button);
		}

		public static bool GetMouseButtonUp(int button)
		{
			return s_up.Contains("mouse:" + button);
		}

		public static Touch[] touches
		{
			get { return (Touch[])s_touches.Clone(); }
		}

		public static int touchCount
		{
			get { return s_touches.Length; }
		}

		public static Touch GetTouch(int index)
		{
			return s_touches[index];
		}
	}
}
