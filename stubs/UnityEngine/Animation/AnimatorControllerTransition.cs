// Stand-in for the Unity engine: a transition of an animator controller's state machine, as the host sets one up
// (Unity keeps these in the controller asset). From a state ("" = any state) to another, when its parameter
// (a bool equal to the value, or a set trigger, which it consumes) holds, or with no parameter once the state's clip has played.
namespace UnityEngine
{
	public class AnimatorControllerTransition
	{
		public string from = "";
		public string to = "";
		public string parameter;
		public bool value = true;
	}
}
