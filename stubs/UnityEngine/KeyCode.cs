// Stand-in for the Unity engine: keyboard keys (Unity's values).
namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		KeypadEnter = 271,
		RightShift = 303,
		LeftShift = 304,
		RightControl = 305,
		LeftControl = 306,
		RightAlt = 307,
		LeftAlt = 308
	}
}
