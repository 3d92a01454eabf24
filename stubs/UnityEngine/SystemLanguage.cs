// Stand-in for the Unity engine: the system's language (Unity's values).
namespace UnityEngine
{
	public enum SystemLanguage
	{
		English = 10,
		French = 14,
		German = 15,
		Italian = 21,
		Spanish = 34,
		Unknown = 42
	}
}
