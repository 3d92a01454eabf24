// Stand-in for the Unity engine: an event of an animation clip, calling the named method on the animated object's scripts at its time.
namespace UnityEngine
{
	public class AnimationEvent
	{
		public string functionName = "";
		public float time;
		public int intParameter;
		public float floatParameter;
		public string stringParameter = "";
	}
}
