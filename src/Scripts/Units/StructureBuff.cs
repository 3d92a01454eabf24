/*
 * Buff on a structure that holds tower and ability modifiers. While it is applied it sits in the
 * structure's m_structureBuffs list, and every add or remove makes the tower and the structure's
 * ability recalculate their values from that list. AbilCommand.UpdateRange, for example,
 * multiplies the m_rangeMultiplier of every buff in the list.
 */
using UnityEngine;

// Buff on a structure (upgrades, boosts, webs): changes its tower's attacks and its ability
public class StructureBuff : Buff
{
	// tower
	public FixedPoint m_attacksPerSecondMultiplier = (FixedPoint)1;
	public FixedPoint m_damageMultiplier = (FixedPoint)1;
	/// <summary>
	/// Multiplied across all of the structure's buffs by AbilCommand.UpdateRange: an ability range
	/// of 10 with buffs of 1.5 and 2 gives 30.
	/// </summary>
	public FixedPoint m_rangeMultiplier = (FixedPoint)1;
	public FixedPoint m_splashRadiusBonus = (FixedPoint)0;
	public int m_numberProjectilesLaunchedBonus;
	public int m_bounceCountBonus;
	public bool m_abilDamageOverride; // tower attacks count as ability damage
	public Buff m_impactBuffReplacement;
	public VisualFX m_impactFXReplacement;
	public ProjectileUnit m_projectileOverride;
	public bool m_enableSplitShot;
	public int m_splitShotFrequency;

	// ability
	public FixedPoint m_abilityCooldownReduction = (FixedPoint)0; // fraction of the cooldown, 0 to 1
	public int m_abilityDamageBonus;
	public FixedPoint m_abilitySplashRadiusBonus = (FixedPoint)0;
	public int m_abilityProjectilePercentCurrentHPDamage;
	public int m_abilityProjectilePercentMaxHPDamage;
	public int m_abilityMissileCountBonus;
	public FixedPoint m_abilityLineTargetingWidthBonus = (FixedPoint)0;
	public ProjectileUnit m_abilityProjectileOverride;
	public Buff m_abilityBuffOverride;

	/// <summary>
	/// Only a StructureUnit target gets the buff in its structure list; on any other unit it stays
	/// only in the unit's generic buff list, which Apply has already filled.
	/// </summary>
	protected override void AddToUnit()
	{
		StructureUnit structure = m_target as StructureUnit;
		if (structure)
		{
			structure.m_structureBuffs.Add(this);
		}
	}

	protected override void RemoveFromUnit()
	{
		StructureUnit structure = m_target as StructureUnit;
		if (structure)
		{
			structure.m_structureBuffs.Remove(this);
		}
	}

	/// <summary>
	/// Apply and Remove call this after AddToUnit or RemoveFromUnit, so the recalculation sees the
	/// list with this buff added or already gone. The base call refreshes invulnerability and stun
	/// first.
	/// </summary>
	protected override void UpdateEffects()
	{
		base.UpdateEffects();

		StructureUnit structure = m_target as StructureUnit;
		if (!structure)
		{
			return;
		}

		Tower tower = structure.m_towerComponent;
		if (tower)
		{
			tower.UpdateAttacksPerSecond();
			tower.UpdateAbilDamageOverride();
			tower.UpdateDamage();
			tower.UpdateImpactBuff();
			tower.UpdateRange();
			tower.UpdateSplashRadius();
			tower.UpdateImpactFX();
			// Split shot is recalculated only when this buff enables it, so adding or removing a
			// buff without m_enableSplitShot leaves the tower's split shot as it was.
			if (m_enableSplitShot)
			{
				tower.UpdateSplitShot();
			}
			tower.UpdateProjectile();
			tower.UpdateNumberProjectilesLaunched();
			tower.UpdateBounceCount();
		}

		// The ability values are updated even when the structure has no tower.
		structure.UpdateAbilCDR();
		structure.UpdateAbilProjectile();
		structure.UpdateAbilProjectileDamage();
		structure.UpdateAbilProjectileSplashRadius();
		structure.UpdateAbilBuff();
		structure.UpdateAbilPercentCurrentHPDamage();
		structure.UpdateAbilPercentMaxHPDamage();
		structure.UpdateAbilRange();
		structure.UpdateAbilMissileCount();
		structure.UpdateAbilLineTargetingWidth();
		structure.UpdateStructureUI();
	}
}
