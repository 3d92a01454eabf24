// Stand-in for the Unity engine: an animation, known by its name and length in seconds, with its events.
namespace UnityEngine
{
	public class AnimationClip : Object
	{
		/// <summary>
		/// Settable here; in Unity length and isLooping are read-only.
		/// </summary>
		public float length { get; set; }
		public bool isLooping { get; set; }
		public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
	}
}
