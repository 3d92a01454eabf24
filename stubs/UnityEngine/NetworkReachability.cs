// Stand-in for the Unity engine: whether the internet can be reached.
namespace UnityEngine
{
	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}
}
