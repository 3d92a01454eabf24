using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using ProtoClasses;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class QueenAnt : EnemyUnit
{
	public int m_customHPPerBar;

	public int m_hpBarSegmentAmount;

	public int m_hpBarTicksPerLargeSegment;

	public SpawnPoint m_spawnPointPrefab;

	public TextAsset m_spawnDataFile;

	public AudioData m_eggDropSound;

	public EnemyBuff m_eggDropBuff;

	public FixedPoint m_eggDropSpawnDelay;

	public FixedPoint m_grabCakeTimeTilPoof;

	public int m_cakePoofLoops;

	public FixedPoint m_grabCakeTime;

	public VisualFX m_cakePoof;

	public int m_deathDelayLoops;

	public EnemyBuff m_deathStunBuff;

	private QueenAntState m_queenState;

	private bool m_hasHitDeathState;

	private int m_deathLoop;

	private BossBarPanel m_bossBar;

	private List<GridCoords> m_finalDynamicPathWaypoints = new List<GridCoords>();

	private List<SpawnPoint> m_newSpawnPointsCreated = new List<SpawnPoint>();

	private int m_eggDropSpawnLoop;

	private int m_cakeHPWhenPickedUp;

	private int m_grabCakeEndLoop;

	private int m_grabCakePoofLoop;

	private List<CakeChunkUnit> m_spawnedCakeChunks = new List<CakeChunkUnit>();

	public override void Initialize(bool recalculatePaths = true)
	{
		base.Initialize(recalculatePaths);
		m_bossBar = UISystem.Get().m_bossBarPanel;
		m_bossBar.m_hpBar.m_hpPerBar = m_customHPPerBar;
		m_bossBar.m_hpBar.m_segmentAmount = m_hpBarSegmentAmount;
		m_bossBar.m_hpBar.m_ticksPerLargeSegment = m_hpBarTicksPerLargeSegment;
		m_bossBar.m_hpBar.SetMaxValue(m_maxHP, m_overlayHP);
		m_bossBar.m_hpBar.SetCurrentValue(m_maxHP);
		m_bossBar.m_bossNameLabel.SetTextFromGamestringPath(m_displayName);
		m_bossBar.SetVisible(visible: true);
		SetGlobalAnimSpeedFactorLocked(locked: true);
	}

	public override void SetPath(SpawnPoint spawnPoint, FVector2 offset, List<GridCoords> dynamicPathWaypoints = null)
	{
		base.SetPath(spawnPoint, offset, dynamicPathWaypoints);
		Pathing path = m_spawnPoint.GetPath(PathingType.ground);
		GridCoords item = path.m_path[path.m_path.Count - 2];
		m_finalDynamicPathWaypoints.Add(item);
		m_finalDynamicPathWaypoints.Add(path.m_path[path.m_path.Count - 1]);
	}

	public override void Think()
	{
		if (m_hasHitDeathState && GameSystem.Get().m_gameLoop >= m_deathLoop + m_deathDelayLoops)
		{
			base.Die();
			return;
		}
		base.Think();
		GameSystem gameSystem = GameSystem.Get();
		Grid grid = Grid.Get();
		Level level = Level.Get();
		UnitSystem unitSystem = UnitSystem.Get();
		QueenAntState queenAntState = m_queenState;
		if (queenAntState == QueenAntState.moving)
		{
			if (!m_isFlying)
			{
				return;
			}
			GridCoords gridCoordsFromWorldPosition = grid.GetGridCoordsFromWorldPosition(GetPosition());
			if (!grid.GroundPathingAllowed(gridCoordsFromWorldPosition) || unitSystem.m_cakeUnit.GridCoordIsOnFootprint(gridCoordsFromWorldPosition))
			{
				return;
			}
			bool flag = false;
			for (int i = 0; i < m_newSpawnPointsCreated.Count; i++)
			{
				if (m_newSpawnPointsCreated[i].m_gridPosition == gridCoordsFromWorldPosition)
				{
					flag = true;
					break;
				}
			}
			if (!flag)
			{
				Pathing pathing = new Pathing(gridCoordsFromWorldPosition, unitSystem.m_cakeUnit.m_gridPosition, unitSystem.m_cakeUnit.m_footprint, PathingType.ground);
				if (pathing.m_pathFound)
				{
					m_queenState = QueenAntState.droppingEggs;
					m_eggDropSpawnLoop = gameSystem.m_gameLoop + m_eggDropSpawnDelay.ToGameLoops();
					Buff.CreateBuff(m_eggDropBuff, this, this);
					AnimationSystem.TriggerAnim(m_animator, AnimTriggers.layEggs);
				}
			}
		}
		else if (queenAntState == QueenAntState.droppingEggs)
		{
			if (gameSystem.m_gameLoop != m_eggDropSpawnLoop)
			{
				return;
			}
			GridCoords gridCoordsFromWorldPosition2 = grid.GetGridCoordsFromWorldPosition(GetPosition());
			SpawnPoint spawnPoint = UnityEngine.Object.Instantiate(m_spawnPointPrefab, level.transform);
			spawnPoint.m_index = level.m_spawnPoints.Count;
			spawnPoint.transform.position = (Vector2)grid.WorldPositionForCenterOfGridBox(gridCoordsFromWorldPosition2);
			level.InitializeDynamicSpawnPoint(spawnPoint, m_spawnPoint);
			spawnPoint.RecalculatePath();
			spawnPoint.PopulateSpawnData(new SpawnData(m_spawnDataFile));
			spawnPoint.StartSpawn();
			m_newSpawnPointsCreated.Add(spawnPoint);
			AudioEngine.Play(m_eggDropSound);
			m_queenState = QueenAntState.moving;
		}
		else
		{
			if (queenAntState != QueenAntState.grabbingCake)
			{
				return;
			}
			if (gameSystem.m_gameLoop >= m_grabCakeEndLoop)
			{
				m_queenState = QueenAntState.moving;
				for (int j = 0; j < m_spawnedCakeChunks.Count; j++)
				{
					CakeChunkUnit cakeChunkUnit = m_spawnedCakeChunks[j];
					cakeChunkUnit.SetCarrierUnit(this, NextCakeAttachPoint());
					m_cakeChunks.Add(cakeChunkUnit);
				}
				m_isFlying = false;
				m_pickingUpCake = false;
				HeadBackToSpawn();
			}
			else if (gameSystem.m_gameLoop == m_grabCakePoofLoop)
			{
				VFXManager.Get().CreateAtPoint(m_cakePoof, unitSystem.m_cakeUnit.GetPosition());
				AnimationSystem.SetParamBool(m_animator, AnimParams.hasCake, val: true);
			}
			else if (gameSystem.m_gameLoop == m_grabCakePoofLoop + m_cakePoofLoops)
			{
				UnitSystem.Get().m_cakeUnit.TakeDamage(m_cakeHPWhenPickedUp, this, DamageType.normal);
				for (int k = 0; k < m_cakeHPWhenPickedUp; k++)
				{
					FVector2 vector = new FVector2((FixedPoint)UnityEngine.Random.Range(-1f, 1f), (FixedPoint)UnityEngine.Random.Range(-0.5f, 0.5f));
					Unit unit = unitSystem.SpawnUnit(unitSystem.m_cakeChunkPrefab, unitSystem.m_cakeUnit.GetPosition() + vector);
					CakeChunkUnit componentInChildren = unit.GetComponent<CakeChunkUnit>();
					m_spawnedCakeChunks.Add(componentInChildren);
					AnimationSystem.SetParamBool(componentInChildren.m_animator, AnimParams.sliceGlow, val: true);
				}
			}
		}
	}

	protected override void UpdateHP()
	{
		m_bossBar.m_hpBar.SetCurrentValue(m_currentHP);
		base.UpdateHP();
	}

	public override void Die()
	{
		if (!m_hasHitDeathState)
		{
			m_hasHitDeathState = true;
			m_deathLoop = GameSystem.Get().m_gameLoop;
			for (int num = m_buffs.Count - 1; num >= 0; num--)
			{
				if ((bool)m_buffs[num])
				{
					m_buffs[num].Remove();
				}
			}
			Buff.CreateBuff(m_deathStunBuff, this, this);
			AnimationSystem.SetParamBool(m_animator, AnimParams.dead, val: true);
		}
	}

	public override void DropCakeSlices()
	{
		for (int i = 0; i < m_cakeChunks.Count; i++)
		{
			AnimationSystem.SetParamBool(m_cakeChunks[i].m_animator, AnimParams.sliceGlow, val: false);
		}
		base.DropCakeSlices();
	}

	protected override void SpawnCakeChunkAndDamageCake()
	{
		m_cakeHPWhenPickedUp = UnitSystem.Get().m_cakeUnit.m_currentHP;
		AnimationSystem.TriggerAnim(m_animator, AnimTriggers.grabCake);
		m_queenState = QueenAntState.grabbingCake;
		m_pickingUpCake = true;
		m_grabCakeEndLoop = GameSystem.Get().m_gameLoop + m_grabCakeTime.ToGameLoops();
		m_grabCakePoofLoop = GameSystem.Get().m_gameLoop + m_grabCakeTimeTilPoof.ToGameLoops();
	}

	protected override void PickUpCake(CakeChunkUnit cUnit)
	{
		AnimationSystem.TriggerAnim(m_animator, AnimTriggers.grabSlice);
		AnimationSystem.SetParamBool(cUnit.m_animator, AnimParams.sliceGlow, val: true);
		base.PickUpCake(cUnit);
	}

	protected override void HeadBackToSpawn()
	{
		m_isFlying = false;
		base.HeadBackToSpawn();
	}
}
public class RocketSnail : EnemyUnit
{
	public EnemySpeedTiers m_initialSpeedTier;

	public EnemySpeedTiers m_transformSpeedTier;

	public EnemyBuff m_loseRocketStunBuff;

	public AudioData m_loseRocketSound;

	private bool m_isTransformed;

	protected override void InitializeProperties()
	{
		m_speedTier = m_initialSpeedTier;
		m_isTransformed = false;
		base.InitializeProperties();
	}

	public override void TakeDamage(int amount, Unit caster, DamageType dmgType, bool ignoreInvulnerable = false)
	{
		base.TakeDamage(amount, caster, dmgType, ignoreInvulnerable);
		if (m_currentHP <= m_maxHP - m_overlayHP && !m_isTransformed)
		{
			m_isTransformed = true;
			m_speedTier = m_transformSpeedTier;
			UpdateCurrentSpeed();
			Buff.CreateBuff(m_loseRocketStunBuff, this, this);
			AnimationSystem.TriggerAnim(m_animator, AnimTriggers.loseRocket);
			AudioEngine.Play(m_loseRocketSound);
		}
	}

	public override int StrengthRating()
	{
		FixedPoint fixedPoint = (FixedPoint)m_overlayHP * EnemyUnit.SpeedFromTier(m_speedTier) * m_STRFactor;
		FixedPoint fixedPoint2 = (FixedPoint)(m_maxHP - m_overlayHP) * EnemyUnit.SpeedFromTier(m_transformSpeedTier) * m_STRFactor;
		return FixedPoint.FloorToInt(fixedPoint + fixedPoint2);
	}
}
public class Spider : EnemyUnit
{
	public FixedPoint m_initialWebCooldown;

	public FixedPoint m_webCooldown;

	public FixedPoint m_webRange;

	public FixedPoint m_webStartTime;

	public FixedPoint m_webFinishTime;

	public ProjectileUnit m_webProjectile;

	public ProjectileProps m_webProjectileProps;

	public Transform m_webLaunchPoint;

	public Buff m_webProjectileMarker;

	private SpiderState m_spiderState;

	private int m_lastWebGameLoop;

	private FixedPoint m_webLoopsRemaining;

	protected override void InitializeProperties()
	{
		base.InitializeProperties();
		m_spiderState = SpiderState.moving;
		m_lastWebGameLoop = GameSystem.Get().m_gameLoop - m_webCooldown.ToGameLoops() + m_initialWebCooldown.ToGameLoops();
	}

	public override void Think()
	{
		if (!m_isAlive || m_stunned)
		{
			base.Think();
			return;
		}
		switch (m_spiderState)
		{
		case SpiderState.moving:
			if (m_cakeChunks.Count == 0 && GameSystem.Get().m_gameLoop >= m_lastWebGameLoop + m_webCooldown.ToGameLoops())
			{
				List<StructureUnit> activeStructureUnits = UnitSystem.Get().m_activeStructureUnits;
				if (TargetFilters.ClosestTowerToPoint(TargetFilters.TargetMaximizeBuffs(TargetFilters.NoMarker(activeStructureUnits, m_webProjectileMarker), m_webProjectileProps.m_impactBuff.m_id), GetPosition(), m_webRange) != null)
				{
					m_spiderState = SpiderState.webStart;
					AnimationSystem.TriggerAnim(m_animator, AnimTriggers.web);
					m_webLoopsRemaining = m_webStartTime * (FixedPoint)GameConstants.C_GAME_LOOPS_PER_SECOND;
				}
			}
			break;
		case SpiderState.webStart:
			m_webLoopsRemaining -= (FixedPoint)m_currentSpeedFactor;
			if (m_webLoopsRemaining <= (FixedPoint)0)
			{
				List<StructureUnit> activeStructureUnits2 = UnitSystem.Get().m_activeStructureUnits;
				StructureUnit structureUnit = TargetFilters.ClosestTowerToPoint(TargetFilters.TargetMaximizeBuffs(TargetFilters.NoMarker(activeStructureUnits2, m_webProjectileMarker), m_webProjectileProps.m_impactBuff.m_id), GetPosition(), m_webRange);
				if (structureUnit != null)
				{
					m_spiderState = SpiderState.webFinsh;
					m_webLoopsRemaining = m_webFinishTime * (FixedPoint)GameConstants.C_GAME_LOOPS_PER_SECOND;
					Buff.CreateBuff(m_webProjectileMarker, structureUnit, this);
					StartCoroutine(ProjectileUnit.FireAtUnit(this, m_webProjectile, m_webLaunchPoint, structureUnit, m_webProjectileProps, (FixedPoint)0f));
					m_lastWebGameLoop = GameSystem.Get().m_gameLoop;
				}
				else
				{
					m_spiderState = SpiderState.moving;
					AnimationSystem.TriggerAnim(m_animator, AnimTriggers.webDone);
				}
			}
			break;
		case SpiderState.webFinsh:
			m_webLoopsRemaining -= (FixedPoint)m_currentSpeedFactor;
			if (m_webLoopsRemaining <= (FixedPoint)0)
			{
				m_spiderState = SpiderState.moving;
				AnimationSystem.TriggerAnim(m_animator, AnimTriggers.webDone);
			}
			break;
		}
		base.Think();
	}

	protected override void UpdatePosition()
	{
		if (m_spiderState == SpiderState.moving)
		{
			base.UpdatePosition();
		}
	}
}
public class TrojanHorse : EnemyUnit
{
	public int m_transformHP;

	public EnemyBuff m_transformBuff;

	public AudioData m_transformSound;

	private bool m_isTransformed;

	protected override void InitializeProperties()
	{
		m_isTransformed = false;
		base.InitializeProperties();
	}

	public override void TakeDamage(int amount, Unit caster, DamageType dmgType, bool ignoreInvulnerable = false)
	{
		base.TakeDamage(amount, caster, dmgType, ignoreInvulnerable);
		if (m_currentHP <= m_maxHP - m_transformHP && !m_isTransformed)
		{
			m_isTransformed = true;
			Buff.CreateBuff(m_transformBuff, this, this);
			AudioEngine.Play(m_transformSound);
			AnimationSystem.SetParamBool(m_animator, AnimParams.damaged, val: true);
		}
	}

	protected override void EvaluateState()
	{
		UnitSystem unitSystem = UnitSystem.Get();
		if (unitSystem.m_cakeUnit.m_currentHP == 0 && unitSystem.PositionIsInSameGridSquareAsRearmostCakeSlice(GetPosition()))
		{
			AnimationSystem.SetParamBool(m_animator, AnimParams.reachedCake, val: true);
			Die();
		}
		else if (!m_pickingUpCake && FVector2.Distance(GetPosition(), m_currentDestination) == (FixedPoint)0)
		{
			AdvanceToNextWaypoint();
		}
	}

	protected override void SpawnCakeChunkAndDamageCake()
	{
	}

	protected override void HeadBackToSpawn()
	{
		AnimationSystem.SetParamBool(m_animator, AnimParams.reachedCake, val: true);
		m_pathCurrentDestinationIndex--;
		Die();
	}
}
public class Worm : EnemyUnit
{
	public WormState m_wormState;

	public FixedPoint m_moveBurrowedTime;

	public FixedPoint m_emergeTime;

	public FixedPoint m_burrowDownTime;

	public FixedPoint m_wiggleTime;

	public AnimStates m_riseAnim;

	public AnimStates m_tauntAnim;

	public AnimStates m_diveAnim;

	public Buff m_burrowBuff;

	public AudioData m_unburrowSound;

	public Transform m_enterPoint;

	public Transform m_exitPoint;

	private FixedPoint m_distBetweenEnterAndExit;

	private int m_nextStateChangeLoop;

	private FixedPoint m_lastSpeedFactor = (FixedPoint)1;

	private FixedPoint m_facingAngle = (FixedPoint)0;

	public override void Initialize(bool recalculatePaths = true)
	{
		base.Initialize(recalculatePaths);
		m_distBetweenEnterAndExit = FVector2.Distance((FVector2)m_enterPoint.position, (FVector2)m_exitPoint.position);
		float num = AnimationSystem.GetAnimStateLength(m_animator, m_riseAnim) / (float)m_emergeTime;
		AnimationSystem.SetParamFloat(m_animator, AnimParams.worm_rise_speed, num);
		num = AnimationSystem.GetAnimStateLength(m_animator, m_diveAnim) / (float)m_burrowDownTime;
		AnimationSystem.SetParamFloat(m_animator, AnimParams.worm_dive_speed, num);
		num = AnimationSystem.GetAnimStateLength(m_animator, m_tauntAnim) / (float)m_wiggleTime;
		AnimationSystem.SetParamFloat(m_animator, AnimParams.worm_taunt_speed, num);
		Buff.CreateBuff(m_burrowBuff, this, this);
	}

	protected override void InitializeProperties()
	{
		m_wormState = WormState.burrowed;
		m_nextStateChangeLoop = GameSystem.Get().m_gameLoop + m_moveBurrowedTime.ToGameLoops();
		m_lastSpeedFactor = (FixedPoint)1;
		m_facingAngle = (FixedPoint)0;
		base.InitializeProperties();
	}

	public override void Think()
	{
		if (m_stunned)
		{
			m_nextStateChangeLoop++;
		}
		if (GameSystem.Get().m_gameLoop >= m_nextStateChangeLoop)
		{
			switch (m_wormState)
			{
			case WormState.burrowed:
				TransitionToState(WormState.unburrowed);
				break;
			case WormState.unburrowed:
				TransitionToState(WormState.burrowed);
				break;
			}
		}
		base.Think();
	}

	protected override void UpdatePosition()
	{
		WormState wormState = m_wormState;
		if (wormState == WormState.burrowed)
		{
			FVector2 fVector = FVector2.MoveTowardsClamped(GetPosition(), m_currentDestination, GameConstants.C_FIXED_TIME_STEP * m_currentSpeed);
			FixedPoint fixedPoint = FVector2.Distance(GetPosition(), fVector);
			m_distanceTraveled += fixedPoint;
			m_distanceToGoal -= fixedPoint;
			SetPosition(fVector);
		}
	}

	public override void Die()
	{
		int currentDay = GameSystem.Get().m_currentDay;
		WormKillDataProto wormKillDataProto = DataCollection.WormKillDataForNight(currentDay);
		if (wormKillDataProto == null)
		{
			wormKillDataProto = new WormKillDataProto();
			wormKillDataProto.night = currentDay;
			wormKillDataProto.killed += m_spiceTransforms.Count;
			DataCollection.Get().wormKillData.Add(wormKillDataProto);
		}
		else
		{
			wormKillDataProto.killed += m_spiceTransforms.Count;
		}
		base.Die();
	}

	public override void UpdateCurrentSpeed()
	{
		if (m_currentSpeedFactor > (FixedPoint)0)
		{
			m_lastSpeedFactor = m_currentSpeedFactor;
		}
		base.UpdateCurrentSpeed();
		if (m_currentSpeedFactor > (FixedPoint)0)
		{
			int gameLoop = GameSystem.Get().m_gameLoop;
			int num = m_nextStateChangeLoop - gameLoop;
			m_nextStateChangeLoop = gameLoop + FixedPoint.FloorToInt(m_lastSpeedFactor / m_currentSpeedFactor * (FixedPoint)num);
		}
	}

	private void TransitionToState(WormState state)
	{
		FixedPoint fixedPoint = ((m_currentSpeedFactor > (FixedPoint)0) ? m_currentSpeedFactor : ((FixedPoint)1));
		switch (state)
		{
		case WormState.burrowed:
		{
			m_nextStateChangeLoop = GameSystem.Get().m_gameLoop + FixedPoint.ToGameLoops(m_moveBurrowedTime / fixedPoint);
			Buff.CreateBuff(m_burrowBuff, this, this);
			FVector2 fVector = Util.PointOnCircle(GetPosition(), m_facingAngle, m_distBetweenEnterAndExit);
			FixedPoint fixedPoint2 = FVector2.Distance(GetPosition(), fVector);
			m_distanceTraveled += fixedPoint2;
			m_distanceToGoal -= fixedPoint2;
			if (m_distBetweenEnterAndExit >= FVector2.Distance(GetPosition(), m_currentDestination))
			{
				AdvanceToNextWaypoint();
			}
			SetPosition(fVector);
			UpdateLastPosition();
			UnitSystem.Get().PushUnitPositionToTransform(this, (Vector2)GetPosition());
			AnimationSystem.TriggerAnim(m_animator, AnimTriggers.move);
			break;
		}
		case WormState.unburrowed:
		{
			AudioEngine.Play(m_unburrowSound);
			Buff.RemoveBuff(m_burrowBuff, this);
			FVector2 fVector2 = ((m_pathCurrentDestinationIndex != m_pathListLength || !(FVector2.Distance(GetPosition(), m_currentDestination) < m_distBetweenEnterAndExit)) ? EstimateFuturePositionUsingDistance(m_distBetweenEnterAndExit) : m_currentDestination);
			m_facingAngle = Util.AngleBetweenPoints(GetPosition(), fVector2);
			SetFacingFromAngle(m_facingAngle);
			bool flag = false;
			if (m_distanceToGoal - m_pathDistances[PathingType.ground] <= m_distBetweenEnterAndExit + m_moveBurrowedTime * EnemyUnit.SpeedFromTier(m_speedTier))
			{
				AnimationSystem.SetParamBool(m_animator, AnimParams.wiggle, val: true);
				flag = true;
			}
			m_nextStateChangeLoop = GameSystem.Get().m_gameLoop + FixedPoint.ToGameLoops((m_emergeTime + m_burrowDownTime) / fixedPoint);
			if (flag)
			{
				m_nextStateChangeLoop += m_wiggleTime.ToGameLoops();
			}
			AnimationSystem.TriggerAnim(m_animator, AnimTriggers.up);
			break;
		}
		}
		m_wormState = state;
	}

	public override int StrengthRating()
	{
		FixedPoint fixedPoint = m_moveBurrowedTime * EnemyUnit.SpeedFromTier(m_speedTier);
		FixedPoint fixedPoint2 = (fixedPoint + FVector2.Distance((FVector2)m_enterPoint.position, (FVector2)m_exitPoint.position)) / (m_moveBurrowedTime + m_emergeTime + m_burrowDownTime);
		return FixedPoint.FloorToInt(fixedPoint2 * (FixedPoint)m_maxHP * m_STRFactor);
	}

	public override string SpeedValue()
	{
		FixedPoint fixedPoint = m_moveBurrowedTime * EnemyUnit.SpeedFromTier(m_speedTier);
		return ((float)((fixedPoint + FVector2.Distance((FVector2)m_enterPoint.position, (FVector2)m_exitPoint.position)) / (m_moveBurrowedTime + m_emergeTime + m_burrowDownTime))).ToString("N1", GameStrings.m_cultureInfo);
	}

	protected override void AdvanceToNextWaypoint()
	{
		m_pathCurrentDestinationIndex++;
		if (m_pathCurrentDestinationIndex > m_pathListLength)
		{
			int currentDay = GameSystem.Get().m_currentDay;
			WormKillDataProto wormKillDataProto = DataCollection.WormKillDataForNight(currentDay);
			if (wormKillDataProto == null)
			{
				wormKillDataProto = new WormKillDataProto();
				wormKillDataProto.night = currentDay;
				DataCollection.Get().wormKillData.Add(wormKillDataProto);
			}
			if (!PlayerProgress.HasSeenWormGotAwayTutorial() && !PlayerProgress.HasFoundFirstSpice())
			{
				UISystem.Get().m_resourcesPanel.ShowWormGotAwayTutorial();
			}
			Remove(true);
		}
		else
		{
			UpdateCurrentDestination();
		}
	}

	public override FVector2 EstimateFuturePosition(FixedPoint time)
	{
		FixedPoint time2 = FixedPoint.GameLoopsToTime(m_nextStateChangeLoop - GameSystem.Get().m_gameLoop);
		switch (m_wormState)
		{
		case WormState.burrowed:
			if (time <= time2)
			{
				return base.EstimateFuturePosition(time);
			}
			return base.EstimateFuturePosition(time2);
		case WormState.unburrowed:
			if (time <= time2)
			{
				return GetPosition();
			}
			return base.EstimateFuturePosition(time - time2);
		default:
			return base.EstimateFuturePosition(time);
		}
	}
}
[Serializable]
public class ProjectileProps
{
	public DamageType m_damageType;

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

	public EnemyUnit m_enemyToSpawnOnImpact { get; private set; }

	public SpawnPoint m_spawnedEnemySpawnPoint { get; private set; }

	public List<GridCoords> m_spawnedEnemyDynamicPathWaypoints { get; private set; }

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

	public void SetEnemyToSpawnOnImpact(EnemyUnit eUnit, SpawnPoint spawn, List<GridCoords> dynamicPathWaypoints)
	{
		m_enemyToSpawnOnImpact = eUnit;
		m_spawnedEnemySpawnPoint = spawn;
		m_spawnedEnemyDynamicPathWaypoints = dynamicPathWaypoints;
	}
}
