/*
 * Moves a projectile unit in fixed-point steps toward a target point, which is refreshed from a
 * target unit each tick, and resolves the hit when it arrives. The static Fire coroutines wait an
 * optional delay, drop the shot if it is day or the caster is gone, spawn the projectile through
 * UnitSystem, and fill in its props, caster and target. Think moves the projectile and calls
 * Impact once it reaches the point. Impact deals area or single-target damage, may redirect to a
 * bounce target, may spawn an enemy, and otherwise kills the unit. CheckCollisions is a separate
 * pass that damages units swept through along the way. DealDamage records each hit in m_unitsHit
 * so later collision passes skip that unit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ProjectileUnit : Unit
{
	public AudioData m_launchSound;
	public AudioData m_impactSound;
	public AudioData m_damageSound;
	public AudioData m_travelSound;

	/// <summary>
	/// When true, Impact plays the impact sound even if nothing was hit.
	/// </summary>
	public bool m_alwaysPlayImpactSound = false;

	/// <summary>
	/// Set only through SetProjectileProps, which stores the result of props.Copy() rather than the
	/// passed instance.
	/// </summary>
	public ProjectileProps m_projectileProps { get; private set; }

	/// <summary>
	/// Game loop stamped in Initialize; macross homing measures its redirect delay from this value.
	/// </summary>
	protected int                 m_createGameLoop;
	protected Unit                m_caster;
	protected Unit                m_targetUnit;
	protected FVector2            m_originPoint;
	protected FVector2            m_targetPoint;
	protected int                 m_bonusDamage;
	protected AudioInstance       m_activeTravelSound;

	/// <summary>
	/// Filled from the props' bounce count; each Impact with bounces left lowers it by one, whether
	/// or not a new target was found.
	/// </summary>
	protected int                 m_bouncesRemaining;

	/// <summary>
	/// Units already damaged by this projectile; UpdateCollisionsList skips them, so each unit is
	/// hit at most once by collisions.
	/// </summary>
	protected List<Unit> m_unitsHit                                   = new List<Unit>();
	/// <summary>
	/// Rebuilt by UpdateCollisionsList on each CheckCollisions call and read right after it.
	/// </summary>
	protected List<Unit> m_collisionsThisUpdate   = new List<Unit>();

	/// <summary>
	/// Current and previous rotation in degrees; PushRotationToTransformWithInterpolation blends
	/// between the two.
	/// </summary>
	protected FixedPoint m_syncRotation  = (FixedPoint)0;
	protected FixedPoint m_lastSyncRotation = (FixedPoint)0;

	protected override void Awake()
	{
		base.Awake();

		// Launch and travel sounds start here for a new instance and again in Reset; the travel
		// instance is kept so Die can stop it.
		AudioEngine.Play(m_launchSound);
		m_activeTravelSound = AudioEngine.Play(m_travelSound);
	}

	public override void Initialize(bool recalculatePaths = true)
	{
		base.Initialize(recalculatePaths);
		m_createGameLoop = GameSystem.Get().m_gameLoop;
	}

	protected override void InitializeProperties()
	{
		base.InitializeProperties();

		m_bonusDamage = 0;
		// The lists are replaced, so a reused projectile starts with no remembered hits or
		// collisions.
		m_unitsHit = new List<Unit>();
		m_collisionsThisUpdate = new List<Unit>();
		m_syncRotation = (FixedPoint)0;
		m_lastSyncRotation = (FixedPoint)0;
		// SetProjectileProps later supplies the real bounce count from the props.
		m_bouncesRemaining = 0;
	}

	public override void Think()
	{
		base.Think();

		// Chooses how the target point follows a moving target unit.
		switch (m_projectileProps.m_projectileType)
		{
			case ProjectileType.macrossHoming:
				{
					// Macross homing first flies to its launch target point and only starts
					// following the unit once the redirect time, converted to game loops, has
					// passed since creation; e.g. created at loop 100 with a 30-loop delay, it
					// starts homing at loop 130.
					if (GameSystem.Get().m_gameLoop >= m_createGameLoop + m_projectileProps.m_macrossFlightTimeBeforeRedirect.ToGameLoops() && m_targetUnit)
					{
						m_targetPoint = m_targetUnit.GetPosition();
					}
				}
				break;
			default:
				{
					// Other types chase the unit every tick; if the unit is gone, the last stored
					// point is kept.
					if (m_targetUnit)
					{
						m_targetPoint = m_targetUnit.GetPosition();
					}
				}
				break;
		}

		if (m_projectileProps.m_alwaysFaceTarget)
		{
			FVector2 deltaVector = m_targetPoint - GetPosition();
			FixedPoint atan2 = FixedPoint.Atan2(deltaVector);
			// Atan2 gives radians, and rotations here are kept in degrees for Quaternion.Euler.
			SetRotation(atan2 * FixedPoint.Rad2Deg);
		}

		// Advances by speed times the fixed step, clamped so it lands exactly on the target point
		// instead of overshooting; e.g. speed 10 with a 0.1 step moves 1 unit per tick.
		SetPosition(FVector2.MoveTowardsClamped(GetPosition(), m_targetPoint, m_projectileProps.m_speed * GameConstants.C_FIXED_TIME_STEP));

		// Exact equality works because the clamped move places the unit on the point, and this
		// equality is what triggers Impact.
		if (GetPosition() == m_targetPoint)
		{
			Impact();
		}
	}

	public override void Die()
	{
		// Stops the travel sound before base.Die so a dead projectile leaves no travel sound
		// playing.
		AudioEngine.KillInstance(m_activeTravelSound);

		base.Die();
	}

	public override void Reset()
	{
		base.Reset();

		AudioEngine.Play(m_launchSound);
		m_activeTravelSound = AudioEngine.Play(m_travelSound);
	}

	/// <summary>
	/// Finds enemies swept through this tick by testing both units' moves, from last to current
	/// position, as moving circles, so fast units are not missed between ticks.
	/// </summary>
	protected virtual void UpdateCollisionsList()
	{
		m_collisionsThisUpdate.Clear();

		// Projectiles that neither damage nor die on contact skip the scan and leave the list
		// empty.
		if (!m_projectileProps.m_dealDamageOnCollision && !m_projectileProps.m_destroyOnCollision)
		{
			return;
		}

		UnitSystem unitSystem = UnitSystem.Get();
		for (int i = 0; i < unitSystem.m_activeEnemyUnits.Count; ++i)
		{
			EnemyUnit otherUnit = unitSystem.m_activeEnemyUnits[i];

			if (otherUnit.m_invulnerable)
			{
				continue;
			}

			bool unitIsFlying = otherUnit.m_isFlying;
			// Flying units need m_hitsFlying set, and ground units need m_hitsGround.
			bool checkForCollision = (unitIsFlying && m_projectileProps.m_hitsFlying) || (!unitIsFlying && m_projectileProps.m_hitsGround);

			if (!checkForCollision)
				continue;

			// Units already damaged are skipped, so a projectile that survives contact damages
			// each unit only once.
			if (!m_unitsHit.Contains(otherUnit) && Util.CircleCircleSweepTest(m_circleCollider.m_radius, GetLastPosition(), GetPosition(), otherUnit.m_circleCollider.m_radius, otherUnit.GetLastPosition(), otherUnit.GetPosition()))
			{
				m_collisionsThisUpdate.Add(otherUnit);

				// A projectile that dies on contact stops at its first hit, so it damages one unit
				// even when several overlap.
				if (m_projectileProps.m_destroyOnCollision)
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// Runs the scan, damages each collision with base damage plus bonus, then dies if the props
	/// say so; Die comes last so all the damage is dealt first.
	/// </summary>
	public void CheckCollisions()
	{
		UpdateCollisionsList();

		int collisionCount = m_collisionsThisUpdate.Count;
		if (collisionCount == 0)
		{
			return;
		}

		if (m_projectileProps.m_dealDamageOnCollision)
		{
			for (int i = 0; i < collisionCount; i++)
			{
				DealDamage(m_collisionsThisUpdate[i], m_projectileProps.m_damage + m_bonusDamage);
			}
		}

		if (m_projectileProps.m_destroyOnCollision)
		{
			Die();
		}
	}

	void SetProjectileProps(ProjectileProps props)
	{
		m_projectileProps = props.Copy();
		// The bounce count is stored on the unit so Impact can decrement it without touching the
		// props.
		m_bouncesRemaining = m_projectileProps.m_bounceCount;
	}

	/// <summary>
	/// Fires at a fixed point with no target unit, so the shot never re-aims; the delay is in real
	/// seconds through WaitForSeconds, not game loops.
	/// </summary>
	public static IEnumerator FireAtPoint(Unit caster, ProjectileUnit projectile, Transform launchTransform, FVector2 targetPoint, ProjectileProps props, FixedPoint delay)
	{
		if (delay > (FixedPoint)0)
		{
			yield return new WaitForSeconds((float)delay);
		}

		// Checked after the delay, so a shot queued before day begins is dropped.
		if (GameSystem.Get().m_isDay)
		{
			yield break;
		}

		// A caster destroyed or killed during the delay cancels the shot; Unity's bool check also
		// covers destroyed objects.
		if (!caster || !caster.m_isAlive)
		{
			yield break;
		}

		FVector2 launchPoint;
		// Without a launch transform, the shot starts at the caster's position.
		if (!launchTransform)
		{
			launchPoint = caster.GetPosition();
		}
		else
		{
			launchPoint = launchTransform.position;
		}

		// SetProjectileProps runs right after spawning because the face-target check below reads
		// the copied props.
		Unit newUnit = UnitSystem.Get().SpawnUnit(projectile, launchPoint, true);
		ProjectileUnit newProjectile = newUnit.GetComponent<ProjectileUnit>();
		newProjectile.SetProjectileProps(props);
		newProjectile.m_caster = caster;
		newProjectile.m_originPoint = launchPoint;
		newProjectile.m_targetUnit = null;
		newProjectile.m_targetPoint = targetPoint;

		if (newProjectile.m_projectileProps.m_alwaysFaceTarget)
		{
			FVector2 deltaVector = newProjectile.m_targetPoint - newProjectile.GetPosition();
			FixedPoint atan2 = FixedPoint.Atan2(deltaVector);
			newProjectile.SetRotation(atan2 * FixedPoint.Rad2Deg);
			// The last rotation is set equal to the new one so interpolation does not sweep from
			// an old angle on the first frame.
			newProjectile.UpdateLastRotation();
		}
	}

	public static IEnumerator FireAtUnit(Unit caster, ProjectileUnit projectile, Transform launchTransform, Unit targetUnit, ProjectileProps props, FixedPoint delay)
	{
		// The target's position is read before waiting, so there is still a point to fly to if the
		// target is gone after the delay.
		FVector2 fallbackPoint = targetUnit.GetPosition();
		
		if (delay > (FixedPoint)0)
		{
			yield return new WaitForSeconds((float)delay);
		}

		if (GameSystem.Get().m_isDay)
		{
			yield break;
		}

		if (!caster || !caster.m_isAlive)
		{
			yield break;
		}

		FVector2 launchPoint;
		if (!launchTransform)
		{
			launchPoint = caster.GetPosition();
		}
		else
		{
			launchPoint = launchTransform.position;
		}

		Unit newUnit = UnitSystem.Get().SpawnUnit(projectile, launchPoint, true);
		ProjectileUnit newProjectile = newUnit.GetComponent<ProjectileUnit>();
		newProjectile.SetProjectileProps(props);
		newProjectile.m_caster = caster;
		newProjectile.m_originPoint = launchPoint;
		newProjectile.m_targetUnit = targetUnit;
		
		// If the target died during the delay, the shot flies to the position the target had when
		// fired.
		if (targetUnit)
		{
			newProjectile.m_targetPoint = targetUnit.GetPosition();
		}
		else
		{
			newProjectile.m_targetPoint = fallbackPoint;
		}
		
		if (newProjectile.m_projectileProps.m_alwaysFaceTarget)
		{
			FVector2 deltaVector = newProjectile.m_targetPoint - newProjectile.GetPosition();
			FixedPoint atan2 = FixedPoint.Atan2(deltaVector);
			newProjectile.SetRotation(atan2 * FixedPoint.Rad2Deg);
			newProjectile.UpdateLastRotation();
		}
	}

	/// <summary>
	/// Spawns the projectile on the target and impacts at once, so there is no travel; the shot is
	/// also dropped if the target is dead or destroyed after the delay.
	/// </summary>
	public static IEnumerator FireAtUnitMelee(Unit caster, ProjectileUnit projectile, Unit targetUnit, ProjectileProps props, FixedPoint delay)
	{
		if (delay > (FixedPoint)0)
		{
			yield return (new WaitForSeconds((float)delay));
		}
		if (GameSystem.Get().m_isDay || !targetUnit || !targetUnit.m_isAlive)
		{
			yield break;
		}

		if (!caster || !caster.m_isAlive)
		{
			yield break;
		}

		Unit newUnit = UnitSystem.Get().SpawnUnit(projectile, targetUnit.GetPosition(), true);
		ProjectileUnit newProjectile = newUnit.GetComponent<ProjectileUnit>();
		newProjectile.SetProjectileProps(props);
		newProjectile.m_caster = caster;
		newProjectile.m_targetUnit = targetUnit;
		newProjectile.m_targetPoint = targetUnit.GetPosition();
		newProjectile.Impact();
	}

	/// <summary>
	/// Like FireAtPoint, but it also stores a target unit; for macross homing, Think flies to
	/// targetPoint and then switches to chasing targetUnit after the redirect time.
	/// </summary>
	public static IEnumerator FireAtUnitMacross(Unit caster, ProjectileUnit projectile, Transform launchTransform, FVector2 targetPoint, Unit targetUnit, ProjectileProps props, FixedPoint delay)
	{
		if (delay > (FixedPoint)0)
		{
			yield return new WaitForSeconds((float)delay);
		}

		if (GameSystem.Get().m_isDay)
		{
			yield break;
		}

		if (!caster || !caster.m_isAlive)
		{
			yield break;
		}

		FVector2 launchPoint;
		if (!launchTransform)
		{
			launchPoint = caster.GetPosition();
		}
		else
		{
			launchPoint = launchTransform.position;
		}

		Unit newUnit = UnitSystem.Get().SpawnUnit(projectile, launchPoint, true);
		ProjectileUnit newProjectile = newUnit.GetComponent<ProjectileUnit>();
		newProjectile.SetProjectileProps(props);
		newProjectile.m_caster = caster;
		newProjectile.m_originPoint = launchPoint;
		newProjectile.m_targetPoint = targetPoint;
		newProjectile.m_targetUnit = targetUnit;
		
		if (newProjectile.m_projectileProps.m_alwaysFaceTarget)
		{
			FVector2 deltaVector = newProjectile.m_targetPoint - newProjectile.GetPosition();
			FixedPoint atan2 = FixedPoint.Atan2(deltaVector);
			newProjectile.SetRotation(atan2 * FixedPoint.Rad2Deg);
			newProjectile.UpdateLastRotation();
		}
	}
	
	/// <summary>
	/// Deals area damage around the target point when the damage radius is positive, otherwise
	/// damages a live, vulnerable target unit; then it may bounce or spawn an enemy, and it dies
	/// unless a bounce target was found.
	/// </summary>
	public virtual void Impact()
	{
		bool shouldHit = false;
		List<Unit> hitUnits = new List<Unit>();
		
		UnitSystem unitSystem = UnitSystem.Get();
		Grid grid = Grid.Get();

		if (m_projectileProps.m_damageRadius > (FixedPoint)0)
		{
			List<EnemyUnit> enemiesHit = unitSystem.EnemyUnitsInRangeOfPoint(m_targetPoint, m_projectileProps.m_damageRadius, m_projectileProps.m_hitsGround, m_projectileProps.m_hitsFlying);
			for (int i = 0; i < enemiesHit.Count; ++i)
			{
				// Enemies that already carry this caster's projectile marker for the impact buff
				// are left out of area damage.
				if (!Buff.HasProjectileMarkerFromSameCaster(enemiesHit[i], m_caster, m_projectileProps.m_impactBuff))
				{
					hitUnits.Add(enemiesHit[i]);
				}
			}
			
			// An area impact counts as a hit even with no enemies in range, so its FX and impact
			// sound still play.
			shouldHit = true;
		}
		else if (m_targetUnit && m_targetUnit.m_isAlive && !m_targetUnit.m_invulnerable)
		{
			hitUnits.Add(m_targetUnit);
			shouldHit = true;
		}

		if (shouldHit)
		{
			if (m_projectileProps.m_impactFX)
			{
				// FX attaches to the target unit when flagged and the unit exists, otherwise it
				// appears at the projectile's position.
				if (m_projectileProps.m_attachImpactFXToUnit && m_targetUnit)
				{
					VFXManager.Get().AttachToUnit(m_projectileProps.m_impactFX, m_targetUnit);
				}
				else
				{
					VFXManager.Get().CreateAtPoint(m_projectileProps.m_impactFX, transform.position);
				}
			}
			
			AudioEngine.Play(m_impactSound);

			// Each hit unit takes the full damage plus bonus; distance from the center does not
			// reduce it.
			for (int i = 0; i < hitUnits.Count; ++i)
			{
				DealDamage(hitUnits[i], m_projectileProps.m_damage + m_bonusDamage);

				if (m_projectileProps.m_hitFX)
				{
					VFXManager.Get().AttachToUnit(m_projectileProps.m_hitFX, hitUnits[i]);
				}
			}
		}
		else if (m_alwaysPlayImpactSound)
		{
			AudioEngine.Play(m_impactSound);
		}

		Unit bouncedUnit = null;
		if (m_bouncesRemaining > 0)
		{
			List<EnemyUnit> potentialUnits = unitSystem.EnemyUnitsInRangeOfPoint(GetPosition(), m_projectileProps.m_bounceRange, m_projectileProps.m_hitsGround, m_projectileProps.m_hitsFlying);
			// The unit just hit is removed from the candidates so the bounce does not return to
			// it.
			if (m_targetUnit && m_targetUnit is EnemyUnit)
			{
				potentialUnits.Remove(m_targetUnit as EnemyUnit);
			}

			// The bounce target is chosen by TargetFilters.TargetFarthestAdvanced among enemies
			// within bounce range of the projectile.
			bouncedUnit = TargetFilters.TargetFarthestAdvanced(potentialUnits);
			if (bouncedUnit)
			{
				m_targetUnit = bouncedUnit;
				m_targetPoint = bouncedUnit.GetPosition();
				if (m_projectileProps.m_alwaysFaceTarget)
				{
					FVector2 deltaVector = m_targetPoint - GetPosition();
					FixedPoint atan2 = FixedPoint.Atan2(deltaVector);
					SetRotation(atan2 * FixedPoint.Rad2Deg);
					UpdateLastRotation();
				}
			}

			// A bounce is spent even when no candidate was found; in that case the projectile dies
			// below.
			m_bouncesRemaining--;
		}

		if (m_projectileProps.m_enemyToSpawnOnImpact != null && m_projectileProps.m_spawnedEnemyDynamicPathWaypoints != null)
		{
			// find offset local to it's current grid box:
			FVector2 offsetInGridBox = GetPosition() - grid.WorldPositionForCenterOfGridBox(grid.GetGridCoordsFromWorldPosition(GetPosition()));
			EnemyUnit spawnedEnemy = (unitSystem.SpawnUnit(m_projectileProps.m_enemyToSpawnOnImpact, GetPosition(), true) as EnemyUnit);
			// Puddle pathing is switched to dynamic ground before SetPath is called.
			if (spawnedEnemy.m_pathingType == PathingType.puddle)
			{
				spawnedEnemy.m_pathingType = PathingType.dynamicGround;
			}
			spawnedEnemy.SetPath(m_projectileProps.m_spawnedEnemySpawnPoint, offsetInGridBox, m_projectileProps.m_spawnedEnemyDynamicPathWaypoints);
		}

		// After a successful bounce the projectile stays alive, and Think calls Impact again when
		// it reaches the new target.
		if (!bouncedUnit)
		{
			Die();	
		}
	}
	
	/// <summary>
	/// Adds percent-of-current and percent-of-max HP to the flat amount using integer division;
	/// e.g. amount 10, current HP 250 at 4% adds 10, and max HP 300 at 5% adds 15, for 35.
	/// </summary>
	protected void DealDamage(Unit target, int amount)
	{
		// Invulnerable targets are neither damaged nor recorded.
		if (target.m_invulnerable)
		{
			return;
		}

		// Recorded before damage, so later collision scans skip this unit.
		m_unitsHit.Add(target);

		if (m_projectileProps.m_percentCurrentHPDamage > 0)
		{
			amount += target.m_currentHP * m_projectileProps.m_percentCurrentHPDamage / 100;
		}

		if (m_projectileProps.m_percentMaxHPDamage > 0)
		{
			amount += target.m_maxHP * m_projectileProps.m_percentMaxHPDamage / 100;
		}
		
		// Both percents use HP read before TakeDamage, so the current-HP part is based on health
		// before this hit.
		target.TakeDamage(amount, m_caster, m_projectileProps.m_damageType, false);
		
		if (m_projectileProps.m_impactBuff)
		{
			Buff.CreateBuff(m_projectileProps.m_impactBuff, target, m_caster);
		}

		AudioEngine.Play(m_damageSound);
	}

	public void SetRotation(FixedPoint rotation)
	{
		m_syncRotation = rotation;
	}

	public void UpdateLastRotation()
	{
		m_lastSyncRotation = m_syncRotation;
	}

	public FixedPoint GetRotation()
	{
		return new FixedPoint(m_syncRotation);
	}

	public FixedPoint GetLastRotation()
	{
		return new FixedPoint(m_lastSyncRotation);
	}

	/// <summary>
	/// Blends the last and current rotation by how far render time is past the last fixed step;
	/// e.g. 0.01 s after a 0.02 s step gives alpha 0.5, which is halfway. LerpAngle takes the short
	/// way around 360 degrees.
	/// </summary>
	public void PushRotationToTransformWithInterpolation()
	{
		float alpha = (Time.time - Time.fixedTime) / Time.fixedDeltaTime;
		float z = Mathf.LerpAngle((float)GetLastRotation(), (float)GetRotation(), alpha);
		transform.rotation = Quaternion.Euler(0f, 0f, z);
	}
}
