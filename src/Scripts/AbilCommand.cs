using System.Collections.Generic;
using UnityEngine;
using ProtoClasses;

// A tower's ability, cast at night. The player clicks the tower, picks a target (point, line, series of explosions or
// another structure; radial-area and untargeted abilities cast at once), a worker comes to activate the tower for
// m_activationDuration, then the ability fires and its cooldown starts. Each cast is recorded by GameSystem
// (AbilityCastStart) so that played-back nights cast it again on the same game loop. Structure buffs (upgrades)
// change the ability through the Update* methods.
public class AbilCommand : Command
{
	public StructureUnit m_caster;
	public TargetTypes m_targetType;

	// targeting visuals
	public CursorTypes m_targetingCursor;
	public Sprite m_targetingSprite;
	public float m_targetingSpriteScale = 1f;

	// timing
	public FixedPoint m_cooldown = (FixedPoint)10; // seconds, counted once the cast is complete
	public FixedPoint m_activationDuration = (FixedPoint)0; // seconds from the cast start until the ability fires

	// range, 0 for no limit (radial area: the radius around the caster)
	public FixedPoint m_range = (FixedPoint)0;

	// effect
	public ProjectileUnit m_projectile;
	public ProjectileProps m_projectileProps = new ProjectileProps();
	public int m_numberOfMissiles = 1;
	public FixedPoint m_delayBetweenMissiles = (FixedPoint)0;
	public FixedPoint m_missileSpreadRadius = (FixedPoint)1; // macross missiles first fly to points this far around the caster
	public Buff m_buff; // put on the target structure (structure abilities without a projectile) or on the caster (no target)
	public PersistentEffect m_persistentEffect; // left at each point the ability hits
	public int m_seriesOfExplosionsCount;
	public FixedPoint m_seriesOfExplosionsDistancePerExplosion = (FixedPoint)1;
	public FixedPoint m_lineTargetingWidth = (FixedPoint)1;

	// current cast
	public StructureUnit m_targetStructure { get; private set; }
	public FVector2 m_targetPoint { get; private set; }
	public int m_useCount { get; private set; }

	// values after structure buffs
	private FixedPoint m_currentRange;
	private FixedPoint m_currentCooldown;
	private FixedPoint m_currentLineTargetingWidthFP;
	private int m_currentNumberOfMissiles;
	private ProjectileUnit m_currentProjectile;
	private ProjectileProps m_currentProjectileProps;
	private Buff m_currentBuff;

	private bool m_casting;
	private int m_castEndLoop;
	private int m_cooldownEndLoop;
	private WorkerUnit m_worker;

	public float m_finalRange
	{
		get { return (float)m_currentRange; }
	}

	public float m_currentLineTargetingWidth
	{
		get { return (float)m_currentLineTargetingWidthFP; }
	}

	private void Awake()
	{
		if (!m_caster)
		{
			m_caster = GetComponentInParent<StructureUnit>();
		}
		if (m_projectileProps == null)
		{
			m_projectileProps = new ProjectileProps();
		}

		m_currentRange = m_range;
		m_currentCooldown = m_cooldown;
		m_currentLineTargetingWidthFP = m_lineTargetingWidth;
		m_currentNumberOfMissiles = m_numberOfMissiles;
		m_currentProjectile = m_projectile;
		m_currentProjectileProps = m_projectileProps.Copy();
		m_currentProjectileProps.m_damageType = DamageType.ability;
		m_currentBuff = m_buff;

		m_useCount = 0;
		m_casting = false;
		m_cooldownEndLoop = 0;
	}

	public override StructureUnit GetStructure()
	{
		return m_caster;
	}

	public override bool IsVisible()
	{
		return !GameSystem.Get().m_isDay && IsEnabled();
	}

	// whether the caster can use its ability at all (cooldown and workers are checked when targeting starts)
	public override bool IsEnabled()
	{
		return m_caster && m_caster.m_isAlive && m_caster.m_state == StructureStates.active;
	}

	public override void Execute()
	{
		TargetingStart();
	}

	/*
	 * Targeting
	 */

	public void TargetingStart()
	{
		if (!CheckCanCast())
		{
			return;
		}

		switch (m_targetType)
		{
			case TargetTypes.none:
				m_targetStructure = null;
				m_targetPoint = null;
				StartCast();
				break;

			case TargetTypes.radialArea:
				if (EnemiesInRadialArea().Count == 0)
				{
					m_caster.FlashNoTargetIcon();
					AudioEngine.Play(Player.Get().m_errorSoundTowerActivation);
					return;
				}
				m_targetStructure = null;
				m_targetPoint = null;
				StartCast();
				break;

			default:
				Player.Get().AbilTargetingStart(this);
				break;
		}
	}

	public void TargetingCancel()
	{
		// nothing was started yet: the player's targeting state is cleared by the Player
	}

	public void SetTargetPointAndStartCast(FVector2 point)
	{
		if (point == null || !CheckCanCast())
		{
			return;
		}

		m_targetStructure = null;
		m_targetPoint = point;
		StartCast();
	}

	public void SetTargetStructureAndStartCast(StructureUnit structure)
	{
		if (!structure || !structure.m_isAlive || !CheckCanCast())
		{
			return;
		}

		if (m_range > (FixedPoint)0 && FVector2.Distance(m_caster.GetPosition(), structure.GetPosition()) > m_currentRange)
		{
			m_caster.FlashNoTargetIcon();
			AudioEngine.Play(Player.Get().m_errorSoundTowerActivation);
			return;
		}

		m_targetStructure = structure;
		m_targetPoint = null;
		StartCast();
	}

	// cooldown and a free worker; flashes the caster's icons when the ability can't be used now
	private bool CheckCanCast()
	{
		if (!IsEnabled() || GameSystem.Get().m_isDay)
		{
			return false;
		}

		if (m_casting || IsOnCooldown())
		{
			m_caster.FlashCooldownIcon();
			AudioEngine.Play(Player.Get().m_errorSoundTowerActivation);
			return false;
		}

		if (!Player.Get().HasWorkers(1) || Player.Get().NextFreeWorkerIndex() == Player.C_INVALID_WORKER_INDEX)
		{
			m_caster.FlashNoWorkerIcon();
			AudioEngine.Play(Player.Get().m_errorSoundTowerActivation);
			return false;
		}

		return true;
	}

	/*
	 * Casting
	 */

	// a cast recorded in a saved night, started again on the same game loop
	public void PlaybackCastStart(ProtoClasses.AbilityCastDataProto castData)
	{
		if (m_casting)
		{
			return;
		}

		switch (m_targetType)
		{
			case TargetTypes.structure:
				m_targetStructure = UnitSystem.Get().StructureUnitWithTag(castData.m_targetUnitTag);
				m_targetPoint = null;
				break;

			case TargetTypes.point:
			case TargetTypes.line:
			case TargetTypes.seriesOfExplosions:
				m_targetStructure = null;
				m_targetPoint = new FVector2((FixedPoint)castData.m_targetPointX, (FixedPoint)castData.m_targetPointY);
				break;

			default:
				m_targetStructure = null;
				m_targetPoint = null;
				break;
		}

		StartCast(true);
	}

	// a played-back cast is cast and thought as the player's is, but not recorded again
	private void StartCast(bool playback = false)
	{
		GameSystem gameSystem = GameSystem.Get();

		// a cast started by the player comes between game loops, a played-back one during its game loop:
		// firing no sooner than the next loop makes both fire on the same loop
		m_casting = true;
		m_castEndLoop = gameSystem.m_gameLoop + Mathf.Max(1, m_activationDuration.ToGameLoops());
		m_caster.SetCastingAbility(true);

		// a worker of the player's comes to activate the tower; it rests once the activation ends
		Player player = Player.Get();
		int workerIndex = player.NextFreeWorkerIndex();
		if (workerIndex != Player.C_INVALID_WORKER_INDEX)
		{
			m_worker = player.SpawnWorkerOnStructure(m_caster, WorkerJob.ability, workerIndex);
			player.ModifyWorkers(-1);
			if (m_worker)
			{
				AudioEngine.Play(m_worker.m_abilitySound);
			}
		}

		if (playback)
		{
			gameSystem.m_abilitiesBeingCast.Add(this);
		}
		else
		{
			gameSystem.AbilityCastStart(this);
		}
		m_caster.UpdateStructureUIAbilityReadyState();
	}

	// called every game loop by GameSystem while the cast is going on
	public void CastThink()
	{
		if (!m_casting)
		{
			return;
		}

		if (!m_caster || !m_caster.m_isAlive)
		{
			EndCast();
			return;
		}

		GameSystem gameSystem = GameSystem.Get();
		if (gameSystem.m_gameLoop >= m_castEndLoop)
		{
			Fire();
			EndCast();
			m_cooldownEndLoop = gameSystem.m_gameLoop + GetCurrentCooldownLoops();
			m_caster.UpdateStructureUIAbilityReadyState();
		}
	}

	// day came before the cast was complete: it ends without firing
	public void TransitionToDayCastInterruption()
	{
		if (m_casting)
		{
			EndCast();
		}
	}

	private void EndCast()
	{
		m_casting = false;

		if (m_caster)
		{
			m_caster.SetCastingAbility(false);
			if (m_worker && m_caster.m_workerAssigned == m_worker)
			{
				m_caster.SetAssignedWorker(null);
			}
		}

		if (m_worker && m_worker.m_isAlive)
		{
			m_worker.Remove(false);
			UISystem.Get().m_resourcesPanel.EggbirdBeginRest();
		}
		m_worker = null;

		GameSystem.Get().AbilityCastComplete(this);
	}

	private void Fire()
	{
		m_useCount++;
		m_caster.LogStructureFired();
		RecordAbilityUsage();

		FVector2 casterPosition = m_caster.GetPosition();

		switch (m_targetType)
		{
			case TargetTypes.none:
				if (m_currentBuff)
				{
					Buff.CreateBuff(m_currentBuff, m_caster, m_caster);
				}
				CreatePersistentEffect(casterPosition);
				break;

			case TargetTypes.structure:
				if (!m_targetStructure || !m_targetStructure.m_isAlive)
				{
					break;
				}
				if (m_currentProjectile)
				{
					m_caster.StartCoroutine(ProjectileUnit.FireAtUnit(m_caster, m_currentProjectile, LaunchTransform(), m_targetStructure, m_currentProjectileProps, (FixedPoint)0));
				}
				else if (m_currentBuff)
				{
					Buff.CreateBuff(m_currentBuff, m_targetStructure, m_caster);
				}
				break;

			case TargetTypes.point:
				FireMissilesAtPoint(m_targetPoint);
				CreatePersistentEffect(m_targetPoint);
				break;

			case TargetTypes.line:
				{
					FVector2 endPoint = m_targetPoint;
					if (m_range > (FixedPoint)0)
					{
						endPoint = Util.PointOnCircle(casterPosition, Util.AngleBetweenPoints(casterPosition, m_targetPoint), m_currentRange);
					}
					FireMissilesAtPoint(endPoint);
				}
				break;

			case TargetTypes.seriesOfExplosions:
				{
					FixedPoint angle = Util.AngleBetweenPoints(casterPosition, m_targetPoint);
					for (int index = 0; index < m_seriesOfExplosionsCount; index++)
					{
						FVector2 point = Util.PointOnCircle(casterPosition, angle, m_seriesOfExplosionsDistancePerExplosion * (index + 1));
						if (m_currentProjectile)
						{
							m_caster.StartCoroutine(ProjectileUnit.FireAtPoint(m_caster, m_currentProjectile, LaunchTransform(), point, m_currentProjectileProps, m_delayBetweenMissiles * index));
						}
						CreatePersistentEffect(point);
					}
				}
				break;

			case TargetTypes.radialArea:
				FireMissilesInRadialArea(casterPosition);
				CreatePersistentEffect(casterPosition);
				break;
		}
	}

	// counts the ability in the night's ability usage, which the play session reports and the level scripts read
	private void RecordAbilityUsage()
	{
		int night = GameSystem.Get().m_currentDay;
		AbilityUsageDataProto usage = DataCollection.Get().abilityUsageData.Find(data => data.night == night);
		if (usage == null)
		{
			return;
		}

		UnitSystem unitSys = UnitSystem.Get();
		if (m_caster.m_id == unitSys.m_strawberryUnit.m_id)
		{
			usage.strawberryFired++;
		}
		else if (m_caster.m_id == unitSys.m_frostingUnit.m_id)
		{
			usage.frostingFired++;
		}
		else if (m_caster.m_id == unitSys.m_watermelonUnit.m_id)
		{
			usage.watermelonFired++;
		}
		else if (m_caster.m_id == unitSys.m_cleaverUnit.m_id)
		{
			usage.cleaverFired++;
		}
		else if (m_caster.m_id == unitSys.m_carrotUnit.m_id)
		{
			usage.carrotFired++;
		}
		else if (m_caster.m_id == unitSys.m_rollingPinUnit.m_id)
		{
			usage.rollingPinFired++;
		}
	}

	private void FireMissilesAtPoint(FVector2 point)
	{
		if (!m_currentProjectile)
		{
			return;
		}

		for (int index = 0; index < m_currentNumberOfMissiles; index++)
		{
			m_caster.StartCoroutine(ProjectileUnit.FireAtPoint(m_caster, m_currentProjectile, LaunchTransform(), point, m_currentProjectileProps, m_delayBetweenMissiles * index));
		}
	}

	// missiles spread over the creeps in range
	private void FireMissilesInRadialArea(FVector2 casterPosition)
	{
		if (!m_currentProjectile || m_currentNumberOfMissiles <= 0)
		{
			return;
		}

		List<EnemyUnit> targets = TargetFilters.SortByFarthestAdvanced(EnemiesInRadialArea());
		if (targets.Count == 0)
		{
			return;
		}

		FixedPoint angleStep = (FixedPoint)360 / (FixedPoint)m_currentNumberOfMissiles;
		for (int index = 0; index < m_currentNumberOfMissiles; index++)
		{
			EnemyUnit target = targets[index % targets.Count];
			FixedPoint delay = m_delayBetweenMissiles * index;
			if (m_currentProjectileProps.m_projectileType == ProjectileType.macrossHoming)
			{
				FVector2 spreadPoint = Util.PointOnCircle(casterPosition, angleStep * index, m_missileSpreadRadius);
				m_caster.StartCoroutine(ProjectileUnit.FireAtUnitMacross(m_caster, m_currentProjectile, LaunchTransform(), spreadPoint, target, m_currentProjectileProps, delay));
			}
			else if (m_currentProjectileProps.m_projectileType == ProjectileType.melee)
			{
				m_caster.StartCoroutine(ProjectileUnit.FireAtUnitMelee(m_caster, m_currentProjectile, target, m_currentProjectileProps, delay));
			}
			else
			{
				m_caster.StartCoroutine(ProjectileUnit.FireAtUnit(m_caster, m_currentProjectile, LaunchTransform(), target, m_currentProjectileProps, delay));
			}
		}
	}

	private List<EnemyUnit> EnemiesInRadialArea()
	{
		List<EnemyUnit> enemies = UnitSystem.Get().EnemyUnitsInRangeOfPoint(m_caster.GetPosition(), m_currentRange, m_currentProjectileProps.m_hitsGround, m_currentProjectileProps.m_hitsFlying);
		return TargetFilters.NotInvulnerable(TargetFilters.AreAlive(enemies));
	}

	private void CreatePersistentEffect(FVector2 point)
	{
		if (m_persistentEffect && point != null)
		{
			PersistentEffect.CreatePersistent(m_persistentEffect, point, m_caster);
		}
	}

	private Transform LaunchTransform()
	{
		if (m_caster.m_towerComponent)
		{
			return m_caster.m_towerComponent.m_launchPointTransform;
		}
		return null;
	}

	/*
	 * Cooldown
	 */

	// the debug setting Free Abils lifts the cooldown
	public bool IsOnCooldown()
	{
		return !GameSystem.Get().m_debugSettings.m_freeAbils && GameSystem.Get().m_gameLoop < m_cooldownEndLoop;
	}

	// seconds
	public FixedPoint CooldownRemaining()
	{
		return FixedPoint.GameLoopsToTime(Mathf.Max(0, m_cooldownEndLoop - GameSystem.Get().m_gameLoop));
	}

	public int GetCurrentCooldownLoops()
	{
		return m_currentCooldown.ToGameLoops();
	}

	// called every game loop by the caster
	public void Think()
	{
		int gameLoop = GameSystem.Get().m_gameLoop;
		if (gameLoop <= m_cooldownEndLoop && m_cooldownEndLoop > 0)
		{
			m_caster.UpdateStructureUIAbilityReadyState(); // cooldown label counts down, hides once ready
		}
	}

	/*
	 * Day and night: every night starts with the ability ready
	 */

	public void TransitionToDay()
	{
		m_cooldownEndLoop = 0;
		m_targetStructure = null;
		m_targetPoint = null;
	}

	public void TransitionToNight()
	{
		m_cooldownEndLoop = 0;
		UpdateRange();
		if (m_caster)
		{
			m_caster.UpdateStructureUIAbilityReadyState();
		}
	}

	/*
	 * Structure buffs
	 */

	public void UpdateCDR(FixedPoint cdr)
	{
		m_currentCooldown = m_cooldown * ((FixedPoint)1 - cdr);
	}

	public void UpdateProjectile(ProjectileUnit projectileOverride)
	{
		m_currentProjectile = projectileOverride ? projectileOverride : m_projectile;
	}

	public void UpdateProjectileDamage(int damageBonus)
	{
		m_currentProjectileProps.m_damage = m_projectileProps.m_damage + damageBonus;
	}

	public void UpdateProjectileSplashRadius(FixedPoint splashRadiusBonus)
	{
		m_currentProjectileProps.m_damageRadius = m_projectileProps.m_damageRadius + splashRadiusBonus;
	}

	public void UpdateBuff(Buff buffOverride)
	{
		m_currentBuff = buffOverride ? buffOverride : m_buff;
		m_currentProjectileProps.m_impactBuff = buffOverride ? buffOverride : m_projectileProps.m_impactBuff;
	}

	public void UpdatePercentCurrentHPDamage(int percent)
	{
		m_currentProjectileProps.m_percentCurrentHPDamage = m_projectileProps.m_percentCurrentHPDamage + percent;
	}

	public void UpdatePercentMaxHPDamage(int percent)
	{
		m_currentProjectileProps.m_percentMaxHPDamage = m_projectileProps.m_percentMaxHPDamage + percent;
	}

	// range grows with the same range multipliers as the caster's tower
	public void UpdateRange()
	{
		FixedPoint multiplier = (FixedPoint)1;
		if (m_caster)
		{
			for (int i = 0; i < m_caster.m_structureBuffs.Count; i++)
			{
				multiplier *= m_caster.m_structureBuffs[i].m_rangeMultiplier;
			}
		}
		m_currentRange = m_range * multiplier;
	}

	public void UpdateNumberOfMissiles(int missileCountBonus)
	{
		m_currentNumberOfMissiles = m_numberOfMissiles + missileCountBonus;
	}

	public void UpdateLineTargetingWidth(FixedPoint widthBonus)
	{
		m_currentLineTargetingWidthFP = m_lineTargetingWidth + widthBonus;
	}
}
