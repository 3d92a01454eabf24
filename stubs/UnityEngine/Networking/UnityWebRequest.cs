// Stand-in for the Unity engine: UnityEngine.Networking (the game only names the namespace; its requests use WWW).
namespace UnityEngine.Networking
{
	/// <summary>
	/// Empty here; Unity's class sends web requests.
	/// </summary>
	public class UnityWebRequest
	{
	}
}
