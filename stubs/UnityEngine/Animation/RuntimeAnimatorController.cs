// Stand-in for the Unity engine: an animator's controller, as the host sets it up: the clips (a state plays the clip
// of its name), the parameters, the state an Animator starts in and the transitions between states.
namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
		public AnimatorControllerParameter[] parameters { get; set; } = new AnimatorControllerParameter[0];
		public string defaultState { get; set; } = "";
		public AnimatorControllerTransition[] transitions { get; set; } = new AnimatorControllerTransition[0];
	}
}
