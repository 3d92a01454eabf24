// Stand-in for the Unity engine: a parameter that an animator controller declares.
namespace UnityEngine
{
	public class AnimatorControllerParameter
	{
		public string name = "";
		public AnimatorControllerParameterType type = AnimatorControllerParameterType.Float;
		public float defaultFloat;
		public int defaultInt;
		public bool defaultBool;

		public int nameHash
		{
			get { return Animator.StringToHash(name); }
		}
	}
}
