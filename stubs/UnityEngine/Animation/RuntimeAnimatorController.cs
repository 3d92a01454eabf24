// Stand-in for the Unity engine: an animator's controller. There is no state machine here: it lists the clips,
// the parameters and the state an Animator starts in, as the host sets them up.
namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
		public AnimatorControllerParameter[] parameters { get; set; } = new AnimatorControllerParameter[0];
		public string defaultState { get; set; } = "";
	}
}
