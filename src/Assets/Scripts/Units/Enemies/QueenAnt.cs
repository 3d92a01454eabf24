/*
 * A boss enemy that drives the shared boss HP bar. While flying over open ground it lays eggs that
 * become new spawn points, and it takes the whole cake in one grab. Think is a state machine timed
 * in game loops. In moving it checks each square for a ground path to the cake and then enters
 * droppingEggs, which spawns a dynamic spawn point after a delay and returns to moving.
 * grabbingCake starts in SpawnCakeChunkAndDamageCake; it poofs the cake, spawns chunks, attaches
 * them and heads back. Die only starts a delayed death, and Think finishes it.
 */
using System.Collections.Generic;
using UnityEngine;

public class QueenAnt : EnemyUnit
{
	/// <summary>
	/// Boss HP bar layout, copied onto the shared bar in Initialize.
	/// </summary>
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

	/// <summary>
	/// Read by Think each loop; it starts at moving, the enum's first value.
	/// </summary>
	private QueenAntState m_queenState;

	private bool m_hasHitDeathState;

	private int m_deathLoop;

	private BossBarPanel m_bossBar;

	/// <summary>
	/// Each SetPath call adds the last two waypoints of the spawn point's ground path.
	/// </summary>
	private List<GridCoords> m_finalDynamicPathWaypoints = new List<GridCoords>();

	/// <summary>
	/// Spawn points laid so far, so no two are made on the same square.
	/// </summary>
	private List<SpawnPoint> m_newSpawnPointsCreated = new List<SpawnPoint>();

	private int m_eggDropSpawnLoop;

	/// <summary>
	/// Cake HP when the grab starts; it sets both the damage dealt and the number of chunks
	/// spawned.
	/// </summary>
	private int m_cakeHPWhenPickedUp;

	private int m_grabCakeEndLoop;

	private int m_grabCakePoofLoop;

	private List<CakeChunkUnit> m_spawnedCakeChunks = new List<CakeChunkUnit>();

	public override void Initialize(bool recalculatePaths = true)
	{
		base.Initialize(recalculatePaths);
		// The boss bar is one shared UI panel, so this queen's settings overwrite whatever it
		// showed before.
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
		// Needs a ground path of at least two points.
		m_finalDynamicPathWaypoints.Add(path.m_path[path.m_path.Count - 2]);
		m_finalDynamicPathWaypoints.Add(path.m_path[path.m_path.Count - 1]);
	}

	public override void Think()
	{
		// After Die starts the death, Think waits m_deathDelayLoops loops, then calls base.Die and
		// skips the rest. A death at loop 1000 with 60 delay loops ends at loop 1060.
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
		if (m_queenState == QueenAntState.moving)
		{
			// Eggs are laid only while flying, on squares that allow ground pathing and lie
			// outside the cake's footprint.
			if (!m_isFlying)
			{
				return;
			}
			GridCoords currentSquare = grid.GetGridCoordsFromWorldPosition(GetPosition());
			if (!grid.GroundPathingAllowed(currentSquare) || unitSystem.m_cakeUnit.GridCoordIsOnFootprint(currentSquare))
			{
				return;
			}
			bool spawnPointAlreadyHere = false;
			for (int i = 0; i < m_newSpawnPointsCreated.Count; i++)
			{
				if (m_newSpawnPointsCreated[i].m_gridPosition == currentSquare)
				{
					spawnPointAlreadyHere = true;
					break;
				}
			}
			if (!spawnPointAlreadyHere)
			{
				// A spawn point is laid only where ground units could path from this square to the
				// cake.
				Pathing pathToCake = new Pathing(currentSquare, unitSystem.m_cakeUnit.m_gridPosition, unitSystem.m_cakeUnit.m_footprint, PathingType.ground);
				if (pathToCake.m_pathFound)
				{
					m_queenState = QueenAntState.droppingEggs;
					// The droppingEggs branch compares with ==, so the egg lands on exactly this
					// game loop.
					m_eggDropSpawnLoop = gameSystem.m_gameLoop + m_eggDropSpawnDelay.ToGameLoops();
					Buff.CreateBuff(m_eggDropBuff, this, this);
					AnimationSystem.TriggerAnim(m_animator, AnimTriggers.layEggs);
				}
			}
		}
		else if (m_queenState == QueenAntState.droppingEggs)
		{
			if (gameSystem.m_gameLoop != m_eggDropSpawnLoop)
			{
				return;
			}
			GridCoords currentSquare = grid.GetGridCoordsFromWorldPosition(GetPosition());
			SpawnPoint spawnPoint = UnityEngine.Object.Instantiate(m_spawnPointPrefab, level.transform);
			// The new point takes the next index, the level's current spawn point count.
			spawnPoint.m_index = level.m_spawnPoints.Count;
			// Placed at the centre of the queen's current square.
			spawnPoint.transform.position = (Vector2)grid.WorldPositionForCenterOfGridBox(currentSquare);
			level.InitializeDynamicSpawnPoint(spawnPoint, m_spawnPoint);
			// The path is recalculated before spawn data is loaded and spawning starts.
			spawnPoint.RecalculatePath();
			spawnPoint.PopulateSpawnData(new SpawnData(m_spawnDataFile));
			spawnPoint.StartSpawn();
			m_newSpawnPointsCreated.Add(spawnPoint);
			AudioEngine.Play(m_eggDropSound);
			m_queenState = QueenAntState.moving;
		}
		else
		{
			if (m_queenState != QueenAntState.grabbingCake)
			{
				return;
			}
			// The end check comes first, so the poof and chunk steps run only on loops before
			// m_grabCakeEndLoop.
			if (gameSystem.m_gameLoop >= m_grabCakeEndLoop)
			{
				m_queenState = QueenAntState.moving;
				for (int j = 0; j < m_spawnedCakeChunks.Count; j++)
				{
					// Every chunk spawned during the grab is attached at the next attach point and
					// joins m_cakeChunks before the queen lands and heads back.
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
				// Deals the cake's whole HP at the grab as damage, then spawns one chunk per HP
				// point at a random offset of up to ±1 in x and ±0.5 in y. A cake at 5 HP gives 5
				// chunks.
				UnitSystem.Get().m_cakeUnit.TakeDamage(m_cakeHPWhenPickedUp, this, DamageType.normal);
				for (int k = 0; k < m_cakeHPWhenPickedUp; k++)
				{
					FVector2 offset = new FVector2((FixedPoint)UnityEngine.Random.Range(-1f, 1f), (FixedPoint)UnityEngine.Random.Range(-0.5f, 0.5f));
					Unit chunkUnit = unitSystem.SpawnUnit(unitSystem.m_cakeChunkPrefab, unitSystem.m_cakeUnit.GetPosition() + offset);
					CakeChunkUnit cakeChunk = chunkUnit.GetComponent<CakeChunkUnit>();
					m_spawnedCakeChunks.Add(cakeChunk);
					AnimationSystem.SetParamBool(cakeChunk.m_animator, AnimParams.sliceGlow, val: true);
				}
			}
		}
	}

	protected override void UpdateHP()
	{
		// Mirrors current HP to the boss bar before the base update.
		m_bossBar.m_hpBar.SetCurrentValue(m_currentHP);
		base.UpdateHP();
	}

	public override void Die()
	{
		// Only the first call acts: it records the loop, removes buffs from the end of the list
		// backward and applies the death stun buff. Later calls do nothing, and Think performs the
		// real death.
		if (!m_hasHitDeathState)
		{
			m_hasHitDeathState = true;
			m_deathLoop = GameSystem.Get().m_gameLoop;
			for (int i = m_buffs.Count - 1; i >= 0; i--)
			{
				if (m_buffs[i])
				{
					m_buffs[i].Remove();
				}
			}
			Buff.CreateBuff(m_deathStunBuff, this, this);
			AnimationSystem.SetParamBool(m_animator, AnimParams.dead, val: true);
		}
	}

	public override void DropCakeSlices()
	{
		// Clears the slice glow on carried chunks before the base drops them.
		for (int i = 0; i < m_cakeChunks.Count; i++)
		{
			AnimationSystem.SetParamBool(m_cakeChunks[i].m_animator, AnimParams.sliceGlow, val: false);
		}
		base.DropCakeSlices();
	}

	/// <summary>
	/// Replaces the base grab with a timed one. Started at loop 500, with grab times of 120 and 30
	/// loops, it poofs at 530, spawns chunks at 530 + m_cakePoofLoops and finishes at 620.
	/// </summary>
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
		// Lands before heading back.
		m_isFlying = false;
		base.HeadBackToSpawn();
	}
}
