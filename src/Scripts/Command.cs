using UnityEngine;

// A command shown on a CommandButton of the radial menu. A plain Command is either the radial menu's cancel command
// (calls the worker back from the selected structure) or a structure's interact command (sends a worker to harvest
// or break it); subclasses are the tower ability and the upgrade.
public class Command : MonoBehaviour
{
	public Sprite m_icon;
	public string m_tooltip; // game string path

	// the structure the command acts on: the one the radial menu is open on, else the one the command sits on
	public virtual StructureUnit GetStructure()
	{
		RadialMenu radialMenu = RadialMenu.Get();
		if (radialMenu && radialMenu.m_structure)
		{
			return radialMenu.m_structure;
		}
		return GetComponentInParent<StructureUnit>();
	}

	public virtual bool IsVisible()
	{
		StructureUnit structure = GetStructure();
		GameSystem gameSystem = GameSystem.Get();
		if (!structure || !structure.m_isAlive || !gameSystem.m_isDay)
		{
			return false;
		}

		if (IsInteractCommand(structure))
		{
			if (structure.m_workerAssigned || structure.m_state != StructureStates.active)
			{
				return false;
			}

			Harvestable harvestable = structure.GetComponent<Harvestable>();
			if (harvestable)
			{
				return harvestable.m_state == HarvestableStates.idle;
			}
			Breakable breakable = structure.GetComponent<Breakable>();
			if (breakable)
			{
				return breakable.m_state == BreakableStates.idle;
			}
			return false;
		}

		// cancel
		return gameSystem.m_cancelCommandEnabled && structure.m_workerAssigned;
	}

	public virtual bool IsEnabled()
	{
		StructureUnit structure = GetStructure();
		if (!structure)
		{
			return false;
		}

		if (IsInteractCommand(structure))
		{
			Player player = Player.Get();
			if (player.NextFreeWorkerIndex() == Player.C_INVALID_WORKER_INDEX)
			{
				return false;
			}
			if (structure.GetComponent<Breakable>())
			{
				return player.HasWorkers(1);
			}
		}
		return true;
	}

	public virtual void Execute()
	{
		StructureUnit structure = GetStructure();
		if (!structure || !IsVisible())
		{
			return;
		}

		Player player = Player.Get();
		if (!IsEnabled())
		{
			AudioEngine.Play(player.m_errorSound);
			return;
		}

		if (IsInteractCommand(structure))
		{
			if (structure.GetComponent<Harvestable>())
			{
				player.BreakHarvestable(structure);
			}
			else if (structure.GetComponent<Breakable>())
			{
				player.BreakBreakable(structure);
			}
		}
		else
		{
			player.CancelWork(structure);
		}

		RadialMenu radialMenu = RadialMenu.Get();
		if (radialMenu && radialMenu.GetVisible() && radialMenu.m_structure)
		{
			radialMenu.SetCommands();
		}
	}

	private bool IsInteractCommand(StructureUnit structure)
	{
		return structure.m_interactCommand == this;
	}
}
