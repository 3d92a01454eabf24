// Stand-in for the Unity engine: a drop shadow effect on a UI element; draws nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Shadow : UIBehaviour
	{
	}
}
