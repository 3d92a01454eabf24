using UnityEngine;

// Buff on a creep: slows or speeds it up and changes the damage it takes
public class EnemyBuff : Buff
{
	public FixedPoint m_speedFactor = (FixedPoint)1;
	public FixedPoint m_incomingDamageMultiplier = (FixedPoint)1;

	protected override void AddToUnit()
	{
		EnemyUnit enemy = m_target as EnemyUnit;
		if (enemy)
		{
			enemy.m_enemyBuffs.Add(this);
		}
	}

	protected override void RemoveFromUnit()
	{
		EnemyUnit enemy = m_target as EnemyUnit;
		if (enemy)
		{
			enemy.m_enemyBuffs.Remove(this);
		}
	}

	protected override void UpdateEffects()
	{
		base.UpdateEffects();

		EnemyUnit enemy = m_target as EnemyUnit;
		if (enemy)
		{
			enemy.UpdateCurrentSpeed();
			enemy.UpdateCurrentIncomingDamageMultiplier();
		}
	}
}
