/*
 * Drives a defensive tower that fires only at night. When Think is called, the tower waits out a
 * cooldown derived from attacks per second and collects the enemies inside its circle or box scan
 * collider; that list is cached once per game loop. It then picks a target by the configured
 * priority, turns toward it and launches one or more projectiles whose path depends on the
 * projectile type. Awake copies the inspector values into the "current" values, and each Update*
 * method rebuilds one of them from the base value plus the owning structure's buff list, so the
 * matching method must run again whenever that list changes. Rotation is split: Think and
 * SetDesiredRotation choose a goal angle, and FrameUpdate interpolates toward it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tower : MonoBehaviour
{
	/// <summary>
	/// Tolerance in degrees: FrameUpdate stops interpolating once the transform's y angle is within
	/// this much of the goal angle.
	/// </summary>
	[HideInInspector]
	const float C_ROTATION_PRECISION = 0.25f; //Less precision = more looks like it is rotating

	/// <summary>
	/// Base attacks per second times every buff multiplier; at zero or below, Think never fires.
	/// </summary>
	public FixedPoint m_currentAttacksPerSecond { get; private set; }
	public bool m_rotationEnabled = true;
	public float m_rotationTime = 0.125F;
	public float m_defaultRotation = 120;
	/// <summary>
	/// When set, UpdateRange measures range as the distance to the last pathable point along the
	/// structure's facing instead of using m_range.
	/// </summary>
	public bool m_rangeAffectedByPathing;
	public FixedPoint m_range = 1;
	/// <summary>
	/// Taken off the scan radius or box length for melee projectiles, so the scan reaches slightly
	/// short of the full range.
	/// </summary>
	public FixedPoint m_meleeScanRangeReduction = 0.25F;
	public GameObject m_rangeIndicatorPrefab;
	public FixedPoint m_attacksPerSecond = 1; //1 is once-per-second, 2 is twice-per-second, 0.5 is once-per-two-seconds
	public FixedPoint m_projectileDelay = 0;
	public int m_numberProjectilesLaunched = 1;
	/// <summary>
	/// Launch i of a volley waits m_projectileDelay plus (i - 1) times this; with 3 projectiles, a
	/// delay of 0.2 and a spacing of 0.1, they leave at 0.2, 0.3 and 0.4.
	/// </summary>
	public FixedPoint m_delayBetweenLaunches = 0;
	public TowerTargetPriority m_targetPriority;
	public SyncCollider m_scanCollider;
	public StructureUnit m_structureUnit;
	public Transform m_launchPointTransform;
	public Transform m_rotationTransform;
	public AudioData m_fireAnimationStartSound;
	/// <summary>
	/// EnemiesInRange returns this same list object, so a caller holding it sees it cleared and
	/// refilled on a later game loop.
	/// </summary>
	private List<EnemyUnit> m_cachedEnemiesInRange = new List<EnemyUnit>();
	public ProjectileUnit m_projectile;
	public ProjectileProps m_projectileProps;
	/// <summary>
	/// The current projectile and props are the values Think actually fires; the Update* methods
	/// rebuild them from the base fields and the buffs.
	/// </summary>
	public ProjectileUnit m_currentProjectile { get; private set; }
	public ProjectileProps m_currentProjectileProps { get; private set; }
	public int m_currentNumberProjectilesLaunched { get; private set; }
	//split shot
	public ProjectileUnit m_splitProjectile;
	public ProjectileProps m_splitProjectileProps;
	public ProjectileProps m_currentSplitProjectileProps { get; private set; }
	/// <summary>
	/// Degrees added to and subtracted from the angle toward the target to aim the two split
	/// projectiles.
	/// </summary>
	public FixedPoint m_splitAngle = 15;

	[HideInInspector]
	private FixedPoint m_currentRange = 0;
	[HideInInspector]
	private FixedPoint m_innerRadius;
	[HideInInspector]
	private FVector2 m_straightLineTargetPoint;
	[HideInInspector]
	private int m_lastFireLoop;
	[HideInInspector]
	private float m_rotationStartTime;
	[HideInInspector]
	private float m_startRotation;
	[HideInInspector]
	private float m_desiredRotation;
	[HideInInspector]
	private RangeIndicator m_rangeIndicator;
	[HideInInspector]
	private int m_cachedEnemiesInRangeGameLoop = 0;
	[HideInInspector]
	private bool m_splitShotEnabled;
	[HideInInspector]
	private int m_splitShotFrequency;
	[HideInInspector]
	private int m_splitShotCounter;

	private void Awake()
	{
		m_currentAttacksPerSecond = m_attacksPerSecond;

		m_currentProjectile = m_projectile;
		// The Update* methods write into the objects returned by Copy and read base values from
		// m_projectileProps and m_splitProjectileProps.
		m_currentProjectileProps = m_projectileProps.Copy();
		m_currentNumberProjectilesLaunched = m_numberProjectilesLaunched;
		m_currentSplitProjectileProps = m_splitProjectileProps.Copy();

		if (m_rotationEnabled)
		{
			m_startRotation = m_defaultRotation;
			m_desiredRotation = m_defaultRotation;
			SetRotation(m_defaultRotation);
		}
		// Needed before Start, since UpdateRange adds the inner radius to the range.
		m_innerRadius = m_structureUnit.InnerRadius();

		// maximizeBuffs reads the impact buff id in Think, so a tower without one falls back to
		// farthestAdvanced.
		if (m_targetPriority == TowerTargetPriority.maximizeBuffs && m_currentProjectileProps.m_impactBuff == null)
		{
			print("ERROR! " + gameObject.name + " is set to maximize buffs, but does not apply a buff on impact.");
			m_targetPriority = TowerTargetPriority.farthestAdvanced;
		}

		// m_currentRange is still zero here, and the UpdateRange call in Start resizes the
		// indicator.
		m_rangeIndicator = CreateRangeIndicator();
		m_rangeIndicator.transform.SetParent(transform, false);
		ShowHideRangeIndicator(false);
	}

	private void Start()
    {
		// Start runs after Awake, so the inner radius and the indicator exist when UpdateRange
		// uses them.
		UpdateRange();
		UpdateAttacksPerSecond();
	}

	public void Think()
	{
		if (GameSystem.Get().m_isDay)
		{
			return;
		}

		//if we are stunned, hold the cooldown
		if (m_structureUnit.m_stunned)
		{
			// Each stunned call moves the last-fire loop forward by one, so stunned calls do not
			// count toward the cooldown.
			m_lastFireLoop++;
			return;
		}

		FixedPoint cooldown = 0;
		if (m_currentAttacksPerSecond > 0)
		{
			// For example, 2 attacks per second gives a cooldown of 0.5 seconds, which ToGameLoops
			// converts before it is compared with the loop counter.
			cooldown = 1 / m_currentAttacksPerSecond;
		}
		else
		{
			return;
		}

		//we have not waited long enough
		if (GameSystem.Get().m_gameLoop < m_lastFireLoop + cooldown.ToGameLoops())
		{
			return;
		}

		//otherwise, fire
		//find a target
		FVector2 launchPosition = (FVector2)m_launchPointTransform.position;
		var enemiesInRange = EnemiesInRange();
		EnemyUnit target = null;
		// highestHP first prefers creeps with cake, then takes the highest HP, then breaks ties by
		// farthest advanced; a priority with no case leaves the target null, so nothing fires.
		switch (m_targetPriority)
		{
			case TowerTargetPriority.farthestAdvanced:
				target = TargetFilters.TargetFarthestAdvanced(enemiesInRange);
				break;
			case TowerTargetPriority.maximizeBuffs:
				target = TargetFilters.TargetFarthestAdvanced(TargetFilters.TargetMaximizeBuffs(enemiesInRange, m_currentProjectileProps.m_impactBuff.m_id));
				break;
			case TowerTargetPriority.highestHP:
				target = TargetFilters.TargetFarthestAdvanced(TargetFilters.TargetHighestHP(TargetFilters.PreferCreepsWithCake(enemiesInRange)));
				break;
		}

		//do not fire if there is no target
		if (target)
		{
			//point me at the target
			if (m_rotationEnabled)
			{
				FixedPoint angle = Util.AngleBetweenPoints(m_structureUnit.GetPosition(), target.GetPosition());
				// The goal is 360 minus the angle between the two points, and SetDesiredRotation
				// picks the shorter turn.
				SetDesiredRotation(360 - (float)angle);
			}

			//let geometry do slow tells before attack anims
			AnimationSystem.TriggerAnim(m_structureUnit.m_animator, AnimTriggers.fire);
			AudioEngine.Play(m_fireAnimationStartSound);

			switch (m_currentProjectileProps.m_projectileType)
			{
				case ProjectileType.parabolic:
					// Predicts where the target will be after flight time plus launch delay, then
					// clamps the aim to the current range; a distance of 6 at speed 3 with a delay
					// of 0.5 looks 2.5 seconds ahead.
					FixedPoint travelTime = FVector2.Distance(m_structureUnit.GetPosition(), target.GetPosition()) / m_currentProjectileProps.m_speed;
					travelTime += m_projectileDelay;
					FVector2 futurePosition = target.EstimateFuturePosition(travelTime);
					FVector2 targetPoint = FVector2.MoveTowardsClamped(m_structureUnit.GetPosition(), futurePosition, m_currentRange);

					for (int i = 1; i <= m_currentNumberProjectilesLaunched; ++i)
					{
						FixedPoint delay = m_projectileDelay + (i - 1) * m_delayBetweenLaunches;
						StartCoroutine(ProjectileUnit.FireAtPoint(m_structureUnit, m_currentProjectile, m_launchPointTransform, targetPoint, m_currentProjectileProps, delay));
					}
					break;
				case ProjectileType.homing:
					for (int i = 1; i <= m_currentNumberProjectilesLaunched; ++i)
					{
						FixedPoint delay = m_projectileDelay + (i - 1) * m_delayBetweenLaunches;
						StartCoroutine(ProjectileUnit.FireAtUnit(m_structureUnit, m_currentProjectile, m_launchPointTransform, target, m_currentProjectileProps, delay));
					}
					break;
				// The target only gates firing and turning here; the shots fly to the fixed point
				// in front of the tower.
				case ProjectileType.straightLine:
					for (int i = 1; i <= m_currentNumberProjectilesLaunched; ++i)
					{
						FixedPoint delay = m_projectileDelay + (i - 1) * m_delayBetweenLaunches;
						StartCoroutine(ProjectileUnit.FireAtPoint(m_structureUnit, m_currentProjectile, m_launchPointTransform, m_straightLineTargetPoint, m_currentProjectileProps, delay));
					}
					break;
				case ProjectileType.melee:
					for (int i = 1; i <= m_currentNumberProjectilesLaunched; ++i)
					{
						FixedPoint delay = m_projectileDelay + (i - 1) * m_delayBetweenLaunches;
						StartCoroutine(ProjectileUnit.FireAtUnitMelee(m_structureUnit, m_currentProjectile, target, m_currentProjectileProps, delay));
					}
					break;
			}

			// The cooldown runs from the loop the volley was ordered in, not from when its delayed
			// projectiles leave.
			m_lastFireLoop = GameSystem.Get().m_gameLoop;
			m_structureUnit.LogStructureFired();

			//split shot
			if (m_splitShotEnabled)
			{
				m_splitShotCounter++;
				if (m_splitShotCounter >= m_splitShotFrequency)
				{
					m_splitShotCounter = 0;

					//fire two projectiles to either side of target
					FixedPoint angleOffTarget = Util.AngleBetweenPoints(launchPosition, target.GetPosition());
					FixedPoint distanceFromTower = FVector2.Distance(launchPosition, target.GetPosition());
					// Pushes the split shots 4.5 units past the target's distance.
					distanceFromTower += (FixedPoint)4.5F; //tune this a bit to be different from the main attack

					// Both split shots use only m_projectileDelay, with no per-launch spacing.
					StartCoroutine(ProjectileUnit.FireAtPoint(m_structureUnit, m_splitProjectile, m_launchPointTransform, Util.PointOnCircle(launchPosition, angleOffTarget + m_splitAngle, distanceFromTower), m_currentSplitProjectileProps, m_projectileDelay));
					StartCoroutine(ProjectileUnit.FireAtPoint(m_structureUnit, m_splitProjectile, m_launchPointTransform, Util.PointOnCircle(launchPosition, angleOffTarget - m_splitAngle, distanceFromTower), m_currentSplitProjectileProps, m_projectileDelay));
				}
			}
		}
	}

	public void FrameUpdate()
	{
		//rotate towards desired rotation
		if (m_rotationEnabled && Mathf.Abs(GetRotation() - m_desiredRotation) > C_ROTATION_PRECISION)
		{
			// Lerp clamps at 1, so with a rotation time of 0.125, 0.0625 seconds after the turn
			// begins the angle is halfway, and from 0.125 seconds on it sits at the goal.
			float passedTime = (Time.time - m_rotationStartTime) / m_rotationTime;
			float newRotation = Mathf.Lerp(m_startRotation, m_desiredRotation, passedTime);
			SetRotation(newRotation);
		}
	}

	/// <summary>
	/// An enemy is kept if it is alive, not invulnerable and matches the projectile's flying or
	/// ground flags, and it must also lie inside the scan shape.
	/// </summary>
	public List<EnemyUnit> EnemiesInRange()
	{
		if (GameSystem.Get().m_gameLoop == m_cachedEnemiesInRangeGameLoop)
		{
			return m_cachedEnemiesInRange;
		}

		//search for candidates
		m_cachedEnemiesInRange.Clear();
		UnitSystem unitSystem = UnitSystem.Get();
		FVector2 myPosition = m_structureUnit.GetPosition();

		//circle
		if (m_scanCollider is SyncColliderCircle)
		{
			SyncColliderCircle collider = m_scanCollider as SyncColliderCircle;
			for (int i = 0; i < unitSystem.m_activeEnemyUnits.Count; ++i)
			{
				EnemyUnit enemy = unitSystem.m_activeEnemyUnits[i];
				if (!enemy.m_isAlive)
				{
					continue;
				}
				//can't hit invulnerable enemies
				if (enemy.m_invulnerable)
				{
					continue;
				}
				//if we can hit flying and they are flying - capture
				//else if we can hit ground and they are not flying - capture
				bool targetable = enemy.m_isFlying && m_currentProjectileProps.m_hitsFlying || !enemy.m_isFlying && m_currentProjectileProps.m_hitsGround;
				if (!targetable)
				{
					continue;
				}
				FixedPoint radius = enemy.m_circleCollider.m_radius + collider.m_radius;
				radius.FastMultiply(radius);
				if (FVector2.SqrDistanceFast(myPosition, enemy.GetPositionCopy()) <= radius)
				{
					m_cachedEnemiesInRange.Add(enemy);
				}
			}
		}

		//box
		if (m_scanCollider is SyncColliderBox)
		{
			SyncColliderBox collider = m_scanCollider as SyncColliderBox;
			// The box is axis-aligned around position plus offset; a size of (4, 1) spans 2 either
			// side in x and 0.5 in y.
			FVector2 center = myPosition + collider.m_offset;
			FixedPoint shiftX = collider.m_size.x / 2;
			FixedPoint shiftY = collider.m_size.y / 2;
			FVector2 min = new FVector2(center.x - shiftX, center.y - shiftY);
			FVector2 max = new FVector2(center.x + shiftX, center.y + shiftY);

			for (int i = 0; i < unitSystem.m_activeEnemyUnits.Count; ++i)
			{
				EnemyUnit enemy = unitSystem.m_activeEnemyUnits[i];
				if (!enemy.m_isAlive)
				{
					continue;
				}
				//can't hit invulnerable enemies
				if (enemy.m_invulnerable)
				{
					continue;
				}
				//if we can hit flying and they are flying - capture
				//else if we can hit ground and they are not flying - capture
				bool targetable = enemy.m_isFlying && m_currentProjectileProps.m_hitsFlying || !enemy.m_isFlying && m_currentProjectileProps.m_hitsGround;
				if (!targetable)
				{
					continue;
				}
				if (Util.CircleIntersectsWithAABB(enemy.GetPosition(), enemy.m_circleCollider.m_radius, min, max))
				{
					m_cachedEnemiesInRange.Add(enemy);
				}
			}
		}

		// Stamping the loop makes further calls in the same game loop return the cached list.
		m_cachedEnemiesInRangeGameLoop = GameSystem.Get().m_gameLoop;
		return m_cachedEnemiesInRange;
	}

	public void ResetCooldown()
    {
		// Starts a full cooldown from the current loop.
		m_lastFireLoop = GameSystem.Get().m_gameLoop;
	}

	/// <summary>
	/// Picks the shorter turn. From 10 toward 350, the goal becomes -10 (a 20 degree turn). From
	/// 350 toward 10, the start becomes -10 and the goal stays 10.
	/// </summary>
	public void SetDesiredRotation(float rotation)
    {
		// C# % keeps the sign, so a negative input stays negative.
		rotation = rotation % 360;

		//rotate in the correct direction
		m_rotationStartTime = Time.time;
		m_startRotation = GetRotation();

		//always go the way closest to the target
		float negativeRotation = rotation - 360;
		float shiftStartRotation = m_startRotation - 360;
		if (Mathf.Abs(m_startRotation - negativeRotation) < Mathf.Abs(m_startRotation - rotation))
		{
			rotation = negativeRotation;
		} else if (Mathf.Abs(shiftStartRotation - rotation) < Mathf.Abs(m_startRotation - rotation))
		{
			m_startRotation = shiftStartRotation;
		}

		m_desiredRotation = rotation;
	}

	//rotation from 0 to 360
	public float GetRotation()
    {
		// Unity reports local Euler angles in the range 0 to 360.
		return m_rotationTransform.localEulerAngles.y;
	}

	public void SetRotation(float rotation)
	{
		// Only y changes; the x and z angles are kept.
		Vector3 currentRotation = m_rotationTransform.localEulerAngles;
		currentRotation.y = rotation;
		m_rotationTransform.localEulerAngles = currentRotation;
	}

	public void TransitionToNight()
	{
		//reset cooldown - covers case if buildings were cooling down by 0 seconds
		m_lastFireLoop = GameConstants.C_GAME_LOOPS_PER_SECOND * -300;
		m_cachedEnemiesInRangeGameLoop = 0;
	}

	public RangeIndicator CreateRangeIndicator()
    {
		// The prefab must carry a RangeIndicator component.
		var rangeIndicatorObj = GameObject.Instantiate(m_rangeIndicatorPrefab);
		var rangeIndicator = rangeIndicatorObj.GetComponent<RangeIndicator>();
		rangeIndicator.SetRange(m_currentRange);
		return rangeIndicator;
	}

	public void ShowHideRangeIndicator(bool show)
	{
		if (m_rangeIndicator)
        {
			m_rangeIndicator.SetVisible(show);
		}
    }

	public bool RangeIndicatorVisible()
    {
		// Unlike ShowHideRangeIndicator this does not check for the indicator, so call it only
		// after Awake.
		return m_rangeIndicator.GetVisible();
	}

	public void RecalculateCoverage()
	{
	}

	public void UpdateAttacksPerSecond()
	{
		// Multipliers stack: a base of 1 with buffs of 1.5 and 2 gives 3 attacks per second.
		m_currentAttacksPerSecond = m_attacksPerSecond;

		for (int i = 0; i < m_structureUnit.m_structureBuffs.Count; ++i)
		{
			m_currentAttacksPerSecond *= m_structureUnit.m_structureBuffs[i].m_attacksPerSecondMultiplier;
		}
	}

	public void UpdateAbilDamageOverride()
	{
		// Any buff with the override switches both props to ability damage; otherwise the base
		// types return.
		m_currentProjectileProps.m_damageType = m_projectileProps.m_damageType;
		m_currentSplitProjectileProps.m_damageType = m_splitProjectileProps.m_damageType;

		for (int i = 0; i < m_structureUnit.m_structureBuffs.Count; ++i)
		{
			if (m_structureUnit.m_structureBuffs[i].m_abilDamageOverride)
			{
				m_currentProjectileProps.m_damageType = DamageType.ability;
				m_currentSplitProjectileProps.m_damageType = DamageType.ability;
				break;
			}
		}
	}

	public void UpdateDamage()
	{
		// The product of all multipliers is applied, then floored: damage 10 with 1.25 and 1.1
		// gives 13.75, so 13.
		FixedPoint damageMultiplier = 1;

		for (int i = 0; i < m_structureUnit.m_structureBuffs.Count; ++i)
		{
			damageMultiplier *= m_structureUnit.m_structureBuffs[i].m_damageMultiplier;
		}

		m_currentProjectileProps.m_damage = FixedPoint.FloorToInt(m_projectileProps.m_damage * damageMultiplier);
		m_currentSplitProjectileProps.m_damage = FixedPoint.FloorToInt(m_splitProjectileProps.m_damage * damageMultiplier);
	}

	public void UpdateImpactBuff()
	{
		// The first buff in list order with a replacement wins; otherwise the base buff returns.
		m_currentProjectileProps.m_impactBuff = m_projectileProps.m_impactBuff;

		for (int i = 0; i < m_structureUnit.m_structureBuffs.Count; ++i)
		{
			if (m_structureUnit.m_structureBuffs[i].m_impactBuffReplacement)
			{
				m_currentProjectileProps.m_impactBuff = m_structureUnit.m_structureBuffs[i].m_impactBuffReplacement;
				break;
			}
		}
	}

	public void UpdateRange()
	{
		// Range is the base or path range times every buff multiplier, plus the inner radius: 3
		// times 1.5 plus 0.5 gives 5.
		FixedPoint previousRange = m_currentRange;

		//if affected by auto-pathing, recalculate range
		if (m_rangeAffectedByPathing)
		{
			m_currentRange = Util.DistanceToLastPathablePointAlongLine(m_structureUnit.m_gridPosition, m_structureUnit.m_facing);
		}
		else
		{
			m_currentRange = m_range;
		}

		for (int i = 0; i < m_structureUnit.m_structureBuffs.Count; ++i)
		{
			m_currentRange *= m_structureUnit.m_structureBuffs[i].m_rangeMultiplier;
		}

		m_currentRange += m_innerRadius;

		// The collider, indicator and straight-line point are updated only when the range changes,
		// so changing projectile type alone does not reshape them.
		if (m_currentRange != previousRange)
		{
			//CIRCLE
			if (m_scanCollider is SyncColliderCircle)
			{
				SyncColliderCircle collider = m_scanCollider as SyncColliderCircle;
				//we start the shot just outside of the tower
				collider.m_radius = m_currentRange;

				//reduce search by a small amount for melee units
				if (m_currentProjectileProps.m_projectileType == ProjectileType.melee)
				{
					collider.m_radius -= m_meleeScanRangeReduction;
				}
			}

			//BOX
			if (m_scanCollider is SyncColliderBox)
			{
				SyncColliderBox collider = m_scanCollider as SyncColliderBox;
				FixedPoint halflength = m_currentRange;

				//melee starts a bit late due to attack windup
				if (m_currentProjectileProps.m_projectileType == ProjectileType.melee)
				{
					halflength -= m_meleeScanRangeReduction;
				}

				// The box starts at the structure and runs along its facing; at 4 facing +x, the
				// offset is (2, 0) and the size (4, 1). Abs keeps the size positive after
				// rotation.
				collider.m_offset = Util.RotateVectorBasedOnFacing(new FVector2(halflength / 2, 0), m_structureUnit.m_facing);
				collider.m_size = Util.RotateVectorBasedOnFacing(new FVector2(halflength, 1), m_structureUnit.m_facing).Abs();
			}

			//let the indicator know to resize
			m_rangeIndicator.SetRange(m_currentRange);

			if (m_currentProjectileProps.m_projectileType == ProjectileType.straightLine)
			{
				m_straightLineTargetPoint = m_structureUnit.GetPosition();
				m_straightLineTargetPoint += m_structureUnit.m_facing * m_currentRange;
			}

			RecalculateCoverage();
		}
	}

	public void UpdateSplashRadius()
	{
		// Splash bonuses add up on top of the base radius.
		m_currentProjectileProps.m_damageRadius = m_projectileProps.m_damageRadius;

		for (int i = 0; i < m_structureUnit.m_structureBuffs.Count; ++i)
		{
			m_currentProjectileProps.m_damageRadius += m_structureUnit.m_structureBuffs[i].m_splashRadiusBonus;
		}
	}

	public void UpdateImpactFX()
	{
		m_currentProjectileProps.m_impactFX = m_projectileProps.m_impactFX;

		for (int i = 0; i < m_structureUnit.m_structureBuffs.Count; ++i)
		{
			if (m_structureUnit.m_structureBuffs[i].m_impactFXReplacement)
			{
				m_currentProjectileProps.m_impactFX = m_structureUnit.m_structureBuffs[i].m_impactFXReplacement;
				break;
			}
		}
	}

	public void UpdateSplitShot()
	{
		//quit here if no split projectile provided
		if (!m_splitProjectile)
        {
			print("ERROR! Split projectile not configured on " + gameObject.name);
			return;
        }

		// Only reached with a split projectile; the first buff that enables split shot sets the
		// frequency, and a frequency of 3 fires on every third volley.
		m_splitShotEnabled = false;
		m_splitShotFrequency = 0;

		for (int i = 0; i < m_structureUnit.m_structureBuffs.Count; ++i)
		{
			if (m_structureUnit.m_structureBuffs[i].m_enableSplitShot)
			{
				m_splitShotEnabled = true;
				m_splitShotFrequency = m_structureUnit.m_structureBuffs[i].m_splitShotFrequency;
				break;
			}
		}
	}

	public void UpdateProjectile()
	{
		// The first buff in list order with an override supplies the projectile; otherwise the
		// base projectile returns.
		m_currentProjectile = m_projectile;

		for (int i = 0; i < m_structureUnit.m_structureBuffs.Count; ++i)
		{
			if (m_structureUnit.m_structureBuffs[i].m_projectileOverride)
			{
				m_currentProjectile = m_structureUnit.m_structureBuffs[i].m_projectileOverride;
				break;
			}
		}
	}

	public void UpdateNumberProjectilesLaunched()
	{
		// Bonuses add up; Think's loops launch this many, and none at zero or below.
		m_currentNumberProjectilesLaunched = m_numberProjectilesLaunched;

		for (int i = 0; i < m_structureUnit.m_structureBuffs.Count; ++i)
		{
			m_currentNumberProjectilesLaunched += m_structureUnit.m_structureBuffs[i].m_numberProjectilesLaunchedBonus;
		}
	}

	public void UpdateBounceCount()
	{
		// Bounce bonuses from every buff add onto the base count.
		m_currentProjectileProps.m_bounceCount = m_projectileProps.m_bounceCount;

		for (int i = 0; i < m_structureUnit.m_structureBuffs.Count; ++i)
		{
			m_currentProjectileProps.m_bounceCount += m_structureUnit.m_structureBuffs[i].m_bounceCountBonus;
		}
	}
}
