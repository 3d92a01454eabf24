// The start: the swarm patterns of the endless blocks (src/Resources/SpawnData/Endless/BlockMaster.xml) beside the levels' own.
using UnityEngine;

namespace UnityPlayer
{
	public static partial class Units
	{
		// four ants close together: the endless blocks' rush
		static void RegisterEndless()
		{
			PlayerLoop.RegisterPrefab(C_SWARM_PATTERNS + "Ant4", () => Swarm("Ant4", 0.5f, "Ant", "Ant", "Ant", "Ant").gameObject);
		}
	}
}
