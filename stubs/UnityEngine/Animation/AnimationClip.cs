// Stand-in for the Unity engine: an animation, known by its name and length in seconds.
namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length { get; set; }
	}
}
