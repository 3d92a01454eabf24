/*
 * Settings for one projectile shot: damage and how it is dealt, speed, splash, bounces, impact
 * effects and an enemy spawned on impact. AbilCommand keeps its own copy, so structure buffs can
 * change damage, splash radius, impact buff and percent damage while the designer's props keep the
 * base values each update is added to. Copy makes new FixedPoint values but shares the buff,
 * effect and spawn references, including the waypoint list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ProjectileProps
{
	public DamageType m_damageType;

	/// <summary>
	/// A whole percentage; AbilCommand sets the copy to the designer's value plus the upgrade's
	/// bonus.
	/// </summary>
	public int m_percentCurrentHPDamage;

	public int m_percentMaxHPDamage;

	public ProjectileType m_projectileType;

	public bool m_dealDamageOnCollision;

	public bool m_destroyOnCollision;

	public Buff m_impactBuff;

	[Tooltip("Impact FX are played at the point of impact or attached to the target unit if Attach Impact FX To Unit is true")]
	public VisualFX m_impactFX;

	public bool m_attachImpactFXToUnit;

	[Tooltip("Hit FX are attached to each unit damaged by the projectile")]
	public VisualFX m_hitFX;

	public int m_bounceCount;

	public FixedPoint m_speed = (FixedPoint)1f;

	public int m_damage = 1;

	[Tooltip("If the damage radius is greater than 0, this is considered to deal splash damage")]
	public FixedPoint m_damageRadius = (FixedPoint)0f;

	public bool m_hitsGround = true;

	public bool m_hitsFlying = true;

	public bool m_alwaysFaceTarget = true;

	public FixedPoint m_bounceRange = (FixedPoint)0f;

	[Tooltip("This is only used for Macross missiles")]
	public FixedPoint m_macrossFlightTimeBeforeRedirect = (FixedPoint)0f;

	/// <summary>
	/// Private setters mean only SetEnemyToSpawnOnImpact or Copy can fill these three.
	/// </summary>
	public EnemyUnit m_enemyToSpawnOnImpact { get; private set; }

	public SpawnPoint m_spawnedEnemySpawnPoint { get; private set; }

	public List<GridCoords> m_spawnedEnemyDynamicPathWaypoints { get; private set; }

	/// <summary>
	/// FixedPoint fields are copied with Copy; the others are assigned directly, so both instances
	/// share the same buff, effects and waypoint list.
	/// </summary>
	public ProjectileProps Copy()
	{
		return new ProjectileProps
		{
			m_speed = m_speed.Copy(),
			m_damageType = m_damageType,
			m_damage = m_damage,
			m_percentCurrentHPDamage = m_percentCurrentHPDamage,
			m_percentMaxHPDamage = m_percentMaxHPDamage,
			m_damageRadius = m_damageRadius.Copy(),
			m_projectileType = m_projectileType,
			m_dealDamageOnCollision = m_dealDamageOnCollision,
			m_destroyOnCollision = m_destroyOnCollision,
			m_impactBuff = m_impactBuff,
			m_hitsGround = m_hitsGround,
			m_hitsFlying = m_hitsFlying,
			m_impactFX = m_impactFX,
			m_attachImpactFXToUnit = m_attachImpactFXToUnit,
			m_hitFX = m_hitFX,
			m_alwaysFaceTarget = m_alwaysFaceTarget,
			m_bounceCount = m_bounceCount,
			m_bounceRange = m_bounceRange.Copy(),
			m_macrossFlightTimeBeforeRedirect = m_macrossFlightTimeBeforeRedirect.Copy(),
			m_enemyToSpawnOnImpact = m_enemyToSpawnOnImpact,
			m_spawnedEnemySpawnPoint = m_spawnedEnemySpawnPoint,
			m_spawnedEnemyDynamicPathWaypoints = m_spawnedEnemyDynamicPathWaypoints
		};
	}

	/// <summary>
	/// The waypoint list is stored as passed, so later changes to it reach this instance and its
	/// copies.
	/// </summary>
	public void SetEnemyToSpawnOnImpact(EnemyUnit eUnit, SpawnPoint spawn, List<GridCoords> dynamicPathWaypoints)
	{
		m_enemyToSpawnOnImpact = eUnit;
		m_spawnedEnemySpawnPoint = spawn;
		m_spawnedEnemyDynamicPathWaypoints = dynamicPathWaypoints;
	}
}
