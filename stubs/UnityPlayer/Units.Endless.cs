// The start: the swarm patterns of the endless blocks (src/Resources/SpawnData/Endless/BlockMaster.xml) beside the levels' own.
using UnityEngine;

namespace UnityPlayer
{
	public static partial class Units
	{
		// four ants close together: the endless blocks' rush; two worms: the spawn points' stronger worm wave
		static void RegisterEndless()
		{
			PlayerLoop.RegisterPrefab(C_SWARM_PATTERNS + "Ant4", () => Swarm("Ant4", 0.5f, "Ant", "Ant", "Ant", "Ant").gameObject);
			PlayerLoop.RegisterPrefab(C_SWARM_PATTERNS + "Worm2", () => Swarm("Worm2", 1f, "Worm", "Worm").gameObject);
		}
	}
}
