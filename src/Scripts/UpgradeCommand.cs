using UnityEngine;

// The radial menu's upgrade command: buys the next upgrade of the selected structure; a worker then builds it
public class UpgradeCommand : Command
{
	public StructureUnit m_structure { get; private set; }
	public UpgradeData m_upgrade { get; private set; }

	public void SetUpgrade(StructureUnit structure)
	{
		m_structure = structure;
		m_upgrade = structure ? structure.NextUpgrade() : null;
	}

	public override StructureUnit GetStructure()
	{
		return m_structure;
	}

	public override bool IsVisible()
	{
		return m_structure && m_structure.m_isAlive && m_upgrade != null && GameSystem.Get().m_isDay
			&& m_structure.m_state == StructureStates.active && !m_structure.m_workerAssigned;
	}

	public override bool IsEnabled()
	{
		Player player = Player.Get();
		return m_upgrade != null && player.HasResources(m_upgrade.m_cost) && player.NextFreeWorkerIndex() != Player.C_INVALID_WORKER_INDEX;
	}

	public override void Execute()
	{
		if (!IsVisible())
		{
			return;
		}

		Player player = Player.Get();
		if (!IsEnabled())
		{
			AudioEngine.Play(player.m_errorSound);
			return;
		}

		player.SubtractResources(m_upgrade.m_cost);
		m_structure.ApplyUpgrade(m_upgrade); // sends a worker, the structure shows the upgrading state

		RadialMenu radialMenu = RadialMenu.Get();
		if (radialMenu && radialMenu.GetVisible() && radialMenu.m_structure == m_structure)
		{
			radialMenu.SetCommands();
		}
	}
}
