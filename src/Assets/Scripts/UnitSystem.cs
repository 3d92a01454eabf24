/*
 * Owns every live unit: it spawns units from prefab ids loaded out of Resources, reuses inactive
 * pooled instances where a prefab allows it, files each unit into per-type active lists, and later
 * removes, deactivates or destroys it. Each frame, FrameUpdate syncs transforms, updates alive
 * units, then deactivates pooled units whose delayed death has run out. Deaths are queued through
 * RegisterUnitDied and are only processed when CleanUpDeadUnits runs. Awake must run before any
 * list is used, and Initialize only once GameSystem is reachable, since it reads the run mode.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitSystem : MonoBehaviour
{
	/// <summary>
	/// Incremented on every spawn, enemies included, and non-enemy units take it as their tag. For
	/// example, spawning a wall and then an enemy gives the wall tag 1 and leaves this at 2.
	/// </summary>
	public int m_unitSpawnCounter { get; private set; }
	/// <summary>
	/// Tag source for enemies only. It is reset each night, so enemy tags restart at 1; it also
	/// scales flyer depth in PushUnitPositionToTransform.
	/// </summary>
	public int m_creepSpawnCounter { get; private set; }

	/// <summary>
	/// These offsets are added to the depth derived in PushUnitPositionToTransform, whereas
	/// m_flyerZ and the fields ending in Layer replace that depth outright.
	/// </summary>
	public float m_cakeZOffset;
	public float m_enemyZOffset;
	public float m_cakeChunkZOffset;
	public float m_flyerZ;
	public float m_harvestableZOffset;
	public float m_structureZOffset;
	public float m_workerZOffset;
	public float m_blockerDoodadZOffset;
	public float m_projectileZLayer;
	public float m_spiceZLayer;

	/// <summary>
	/// Parent for every pooled instance; non-pooled spawns go under this object's own transform
	/// instead.
	/// </summary>
	public Transform m_pooledUnitsParent;

	public GameObject m_footprintVisualPrefab;
	public Unit m_cakeChunkPrefab;
	public Unit m_spiceDropPrefab;
	public VisualFX m_noticeMeSempai;
	public Color m_footprintBlockColor;
	public Color m_footprintOkColor;
	public SwarmPattern m_defaultSwarmPattern;

	public StructureUnit m_wallUnit;
	public StructureUnit m_strawberryUnit;
	public StructureUnit m_frostingUnit;
	public StructureUnit m_watermelonUnit;
	public StructureUnit m_cleaverUnit;
	public StructureUnit m_carrotUnit;
	public StructureUnit m_rollingPinUnit;

	public AudioData m_pickUpCakeSound;

	/// <summary>
	/// Set in Awake; Get returns null before then.
	/// </summary>
	private static UnitSystem m_instance;
	/// <summary>
	/// Keyed by m_id, filled by Initialize and read by UnitFromId.
	/// </summary>
	private Dictionary<string, Unit> m_unitDictionary = new Dictionary<string, Unit>();
	private Dictionary<string, SwarmPattern> m_swarmPatterns = new Dictionary<string, SwarmPattern>();
	/// <summary>
	/// Units queued by RegisterUnitDied; CleanUpDeadUnits processes them and then empties the list.
	/// </summary>
	private List<Unit> m_deadUnits = new List<Unit>();
	/// <summary>
	/// Pooled units still playing out their death time; FrameUpdate deactivates each one once
	/// Time.time reaches its deactivation time.
	/// </summary>
	private List<Unit> m_unitsWaitingToDeactivate = new List<Unit>();
	
	/// <summary>
	/// Every pooled instance ever created, grouped by prefab id. Entries are never removed, and an
	/// entry is handed out again only while it is cleaned up and inactive.
	/// </summary>
	private Dictionary<string, List<Unit>> m_unitPool = new Dictionary<string, List<Unit>>();

	/// <summary>
	/// Set by CakeSpawned; cleared when that structure is cleaned up or the system is reset.
	/// </summary>
	public StructureUnit m_cakeUnit { get; private set; }

	/// <summary>
	/// Holds every spawned unit. Each unit also sits in at most one typed list below: the first one
	/// whose type matches in the SpawnUnit chain.
	/// </summary>
	public List<Unit> m_activeUnits { get; private set; }
	public List<ProjectileUnit> m_activeProjectileUnits { get; private set; }
	public List<StructureUnit> m_activeStructureUnits { get; private set; }
	public List<EnemyUnit> m_activeEnemyUnits { get; private set; }
	public List<WorkerUnit> m_activeWorkerUnits { get; private set; }
	public List<CakeChunkUnit> m_activeCakeChunks { get; private set; }
	public List<SpiceUnit> m_activeSpiceUnits { get; private set; }
	public List<CakeRetrievalWorkerUnit> m_activeCakeRetrievalWorkers { get; private set; }

	public static UnitSystem Get()
	{
		return m_instance;
	}

	void Awake()
	{
		m_instance = this;

		m_unitSpawnCounter = 0;
		m_activeUnits = new List<Unit>();
		m_activeProjectileUnits = new List<ProjectileUnit>();
		m_activeStructureUnits = new List<StructureUnit>();
		m_activeEnemyUnits = new List<EnemyUnit>();
		m_activeWorkerUnits = new List<WorkerUnit>();
		m_activeCakeChunks = new List<CakeChunkUnit>();
		m_activeSpiceUnits = new List<SpiceUnit>();
		m_activeCakeRetrievalWorkers = new List<CakeRetrievalWorkerUnit>();
	}

	/// <summary>
	/// Dictionary.Add throws on a repeated id, so a second call, or two prefabs sharing an id,
	/// raises an exception.
	/// </summary>
	public void Initialize()
	{
		PopulateUnitDictionary();
		PopulateSwarmPatternDictionary();
	}

	public void FrameUpdate()
	{
		PushPositionToAllUnitTransforms();

		for (int i = 0; i < m_activeUnits.Count; ++i)
		{
			// Dead units stay in this list until CleanUpDeadUnits removes them, so they are
			// skipped here.
			if (m_activeUnits[i].m_isAlive)
			{
				m_activeUnits[i].FrameUpdate();
			}
		}

		// check for any units waiting to deactivate
		for (int i = m_unitsWaitingToDeactivate.Count-1; i >= 0; --i)
		{
			Unit u = m_unitsWaitingToDeactivate[i];
			// Walking backwards lets entries be removed mid-loop without skipping the next one.
			if (Time.time >= u.m_deactivationTime)
			{
				u.Deactivate();
				m_unitsWaitingToDeactivate.Remove(u);
			}
		}
	}

	public void TransitionUpdate(float timeRemaining)
	{
		// Fraction of the transition done, from 0 at its start to 1 when no time remains. For
		// example, with a transition time of 2 and 0.5 remaining, it is 0.75.
		float completion = (GameConstants.C_TRANSITION_TIME - timeRemaining) / GameConstants.C_TRANSITION_TIME;
		Color tintedColor;
		// m_isDay already names the phase being entered, so by day the tint moves from the night
		// tint towards the day tint.
		if (GameSystem.Get().m_isDay)
		{
			tintedColor = Color.Lerp(GameConstants.C_NIGHT_TINT_STRUCTURES, GameConstants.C_DAY_TINT, completion);
		}
		else
		{
			tintedColor = Color.Lerp(GameConstants.C_DAY_TINT, GameConstants.C_NIGHT_TINT_STRUCTURES, completion);
		}

		for (int i = 0; i < m_activeStructureUnits.Count; ++i)
		{
			StructureUnit unit = m_activeStructureUnits[i];
			if (unit && unit.m_isAlive)
			{
				// Once time runs out, the tint is cleared only by day; at night the last tint set
				// stays on the unit.
				if (timeRemaining > 0.0f)
				{
					unit.SetTintColor(tintedColor, "NightTint");
				}
				else if (GameSystem.Get().m_isDay)
				{
					unit.ClearTintColor("NightTint");
				}
			}
		}

		for (int i = 0; i < m_activeCakeChunks.Count; ++i)
		{
			CakeChunkUnit unit = m_activeCakeChunks[i];
			if (unit && unit.m_isAlive)
			{
				if (timeRemaining > 0.0f)
				{
					unit.SetTintColor(tintedColor, "NightTint");
				}
				else if (GameSystem.Get().m_isDay)
				{
					unit.ClearTintColor("NightTint");
				}
			}
		}

		for (int i = 0; i < m_activeSpiceUnits.Count; ++i)
		{
			SpiceUnit unit = m_activeSpiceUnits[i];
			if (unit && unit.m_isAlive)
			{
				if (timeRemaining > 0.0f)
				{
					unit.SetTintColor(tintedColor, "NightTint");
				}
				else if (GameSystem.Get().m_isDay)
				{
					unit.ClearTintColor("NightTint");
				}
			}
		}
	}

	private void PopulateUnitDictionary()
	{
		// In both demo run modes, prefabs flagged m_ignoreInFreeDemo are left out, so their ids
		// give null from UnitFromId. Prefabs with an empty id are skipped in every mode.
		if(GameSystem.Get().m_runMode == RunMode.freeDemo || GameSystem.Get().m_runMode == RunMode.twitchDemo) 
		{
			Unit[] allUnits = UnityEngine.Resources.LoadAll<Unit>("Prefabs/Units");
			foreach (Unit u in allUnits)
			{
				if (u.m_id != string.Empty && !u.m_ignoreInFreeDemo)
				{
					m_unitDictionary.Add(u.m_id, u);
				}
			}
		}
		else
		{
			Unit[] allUnits = UnityEngine.Resources.LoadAll<Unit>("Prefabs/Units");
			foreach (Unit u in allUnits)
			{
				if (u.m_id != string.Empty)
				{
					m_unitDictionary.Add(u.m_id, u);
				}
			}
		}
	}

	private void PopulateSwarmPatternDictionary()
	{
		// Applies the same demo filtering as the unit dictionary, this time to swarm patterns.
		if(GameSystem.Get().m_runMode == RunMode.freeDemo || GameSystem.Get().m_runMode == RunMode.twitchDemo) 
		{
			SwarmPattern[] allPatterns = UnityEngine.Resources.LoadAll<SwarmPattern>("Prefabs/SwarmPatterns");
			foreach (SwarmPattern sp in allPatterns)
			{
				if (sp.m_id != string.Empty && !sp.m_ignoreInFreeDemo)
				{
					m_swarmPatterns.Add(sp.m_id, sp);
				}
			}
		}
		else
		{
			SwarmPattern[] allPatterns = UnityEngine.Resources.LoadAll<SwarmPattern>("Prefabs/SwarmPatterns");
			foreach (SwarmPattern sp in allPatterns)
			{
				if (sp.m_id != string.Empty)
				{
					m_swarmPatterns.Add(sp.m_id, sp);
				}
			}
		}
	}

	public Unit SpawnUnit(Unit unit, FVector2 position, bool recalculatePaths = true)
	{
		// A null prefab, such as an unknown id passed through the string overload, spawns nothing.
		if (unit == null) { return null; }

		Unit newUnit;

		// check to see if we can reuse an old prefab to save on object instantiations
		Unit newUnitAttempt = null;
		// Only prefabs marked for pooling look for a reusable instance, and a reused one is reset
		// before being placed again.
		if (unit.m_poolUnit)
		{
			newUnitAttempt = NextAvailableUnitFromPool(unit.m_id);
		}
		if (newUnitAttempt)
		{
			newUnitAttempt.Reset();
			newUnit = newUnitAttempt;
		}
		else
		{
			GameObject newUnitObject = GameObject.Instantiate(unit.gameObject);
			newUnit = newUnitObject.GetComponent<Unit>();
			// A fresh pooled instance joins the pool at once, so it can be handed out again after
			// it dies and is deactivated. SetParent with false keeps the prefab's local transform
			// values.
			if (unit.m_poolUnit)
			{
				AddUnitToPool(newUnit);
				newUnitObject.transform.SetParent(m_pooledUnitsParent, false);
			}
			else
			{
				newUnitObject.transform.SetParent(this.transform, false);
			}
		}
		newUnit.SetPosition(position);
		// Making the last position equal to the new one stops interpolation from sliding a reused
		// instance in from where it last stood.
		newUnit.UpdateLastPosition();

		// Tags are unique only within each counter's group, so an enemy and a structure can share
		// a tag; StructureUnitWithTag searches structures alone.
		++m_unitSpawnCounter;
		if (newUnit is EnemyUnit)
		{
			++m_creepSpawnCounter;
			newUnit.SetTag(m_creepSpawnCounter);
		}
		else // any other unit
		{
			newUnit.SetTag(m_unitSpawnCounter);
		}

		// put this unit into proper lists
		if (newUnit is ProjectileUnit)
		{
			m_activeProjectileUnits.Add(newUnit as ProjectileUnit);
		}
		else if (newUnit is StructureUnit)
		{
			m_activeStructureUnits.Add(newUnit as StructureUnit);
		}
		else if (newUnit is EnemyUnit)
		{
			m_activeEnemyUnits.Add(newUnit as EnemyUnit);
		}
		else if (newUnit is WorkerUnit)
		{
			m_activeWorkerUnits.Add(newUnit as WorkerUnit);
		}
		else if (newUnit is CakeChunkUnit)
		{
			CakeChunkUnit cakeChunkUnit = newUnit as CakeChunkUnit;
			m_activeCakeChunks.Add(cakeChunkUnit);
			// Chunks spawned while no cake exists keep their prefab sprite.
			if (m_cakeUnit) 
			{
				cakeChunkUnit.SetSprite(m_cakeUnit.m_cakeComponent.m_cakeSliceTrigger);
			}
		}
		else if (newUnit is SpiceUnit)
		{
			m_activeSpiceUnits.Add(newUnit as SpiceUnit);
		}
		else if (newUnit is CakeRetrievalWorkerUnit)
		{
			m_activeCakeRetrievalWorkers.Add(newUnit as CakeRetrievalWorkerUnit);
		}
		m_activeUnits.Add(newUnit);

		newUnit.Initialize(recalculatePaths);
		// Pushes the transform immediately so it matches the new position before the next frame
		// sync.
		PushUnitPositionToTransformWithInterpolation(newUnit);
		return newUnit;
	}
	public Unit SpawnUnit(string unitID, FVector2 position, bool recalculatePaths = true)
	{
		// An unknown id gives null from UnitFromId, so the result is null.
		return SpawnUnit(UnitFromId(unitID), position, recalculatePaths);
	}

	/// <summary>
	/// Called only from CleanUpDeadUnits. The type checks follow the same order as in SpawnUnit, so
	/// each unit leaves the same typed list it was put in.
	/// </summary>
	private void CleanUpAndDestroyUnit(Unit unit)
	{
		// remove from active unit lists
		if (unit is ProjectileUnit)
		{
			m_activeProjectileUnits.Remove(unit as ProjectileUnit);
		}
		else if (unit is StructureUnit)
		{
			StructureUnit structure = unit as StructureUnit;
			if (structure == m_cakeUnit) { m_cakeUnit = null; }
			// Removing a structure also clears its occupied cells from the grid.
			Grid.Get().ClearGridOccupyingUnit(structure, true);
			m_activeStructureUnits.Remove(structure);
		}
		else if (unit is EnemyUnit)
		{
			m_activeEnemyUnits.Remove(unit as EnemyUnit);
		}
		else if (unit is WorkerUnit)
		{
			m_activeWorkerUnits.Remove(unit as WorkerUnit);
		}
		else if (unit is CakeChunkUnit)
		{
			m_activeCakeChunks.Remove(unit as CakeChunkUnit);
		}
		else if (unit is SpiceUnit)
		{
			m_activeSpiceUnits.Remove(unit as SpiceUnit);
		}
		else if (unit is CakeRetrievalWorkerUnit)
		{
			m_activeCakeRetrievalWorkers.Remove(unit as CakeRetrievalWorkerUnit);
		}
		m_activeUnits.Remove(unit);
		
		// remove gameobject
		if (unit.m_currentDeathTime > 0.0f)
		{
			if (unit.m_poolUnit)
			{
				unit.SetDeactivationTime(unit.m_currentDeathTime + Time.time);
				m_unitsWaitingToDeactivate.Add(unit);
			}
			else
			{
				GameObject.Destroy(unit.gameObject, unit.m_currentDeathTime);
			}
		}
		else
		{
			if (unit.m_poolUnit)
			{
				unit.Deactivate();
			}
			else
			{
				GameObject.Destroy(unit.gameObject);
			}
		}
		// Marking the unit cleaned up, together with an inactive GameObject, is what lets
		// NextAvailableUnitFromPool reuse it.
		unit.SetCleanedUp();
	}

	/// <summary>
	/// Only queues the unit; nothing leaves the active lists until CleanUpDeadUnits runs.
	/// </summary>
	public void RegisterUnitDied(Unit unit)
	{
		m_deadUnits.Add(unit);
	}

	public void CleanUpDeadUnits()
	{
		for (int i = m_deadUnits.Count-1; i >= 0; --i)
		{
			CleanUpAndDestroyUnit(m_deadUnits[i]);
		}
		m_deadUnits.Clear();
	}

	public void SetSpawnCounter(int counter)
	{
		// Only the general counter changes; the enemy counter is left as it is.
		m_unitSpawnCounter = counter;
	}

	public void CakeSpawned(StructureUnit sUnit)
	{
		UISystem ui = UISystem.Get();
		// The stored cake supplies sprites to cake chunks spawned later.
		m_cakeUnit = sUnit;
		ui.m_buildingPanel.SetCakeButtonVisible(false);
		ui.m_buildingPanel.SetBooksVisible(true);
		ui.m_readyDefendButton.ReadyButtonSetEnabled(true);
	}

	//PLEASE ONLY CALL THIS AT THE BEGINNING OF GAMEPLAY SESSION!
	public void ResetSystem()
	{
		// deactivate any units waiting to deactivate
		for (int i = 0; i < m_unitsWaitingToDeactivate.Count; ++i)
		{
			// Pending pooled units are deactivated now rather than waiting out their death time.
			m_unitsWaitingToDeactivate[i].Deactivate();
		}
		m_unitsWaitingToDeactivate.Clear();

		// clean up units that are still active
		for (int i = 0; i < m_activeUnits.Count; ++i)
		{
			// Each active unit is removed, then the dead-unit queue is flushed before every list
			// is cleared below.
			m_activeUnits[i].Remove(true);
		}
		CleanUpDeadUnits();

		// deactivate or destroy any enemy units still left in the scene
		var erraticEnemies = FindObjectsOfType(typeof(EnemyUnit)) as EnemyUnit[];
		for (int i = (erraticEnemies.Length - 1); i >= 0; --i)
		{
			if (erraticEnemies[i].m_poolUnit)
			{
				erraticEnemies[i].Deactivate();
			}
			else
			{
				Destroy(erraticEnemies[i].gameObject);
			}
		}

		m_unitSpawnCounter = 0;
		m_cakeUnit = null;

		m_activeUnits.Clear();
		m_activeProjectileUnits.Clear();
		m_activeStructureUnits.Clear();
		m_activeEnemyUnits.Clear();
		m_activeWorkerUnits.Clear();
		m_activeCakeChunks.Clear();
		m_activeSpiceUnits.Clear();
		m_activeCakeRetrievalWorkers.Clear();
		m_deadUnits.Clear();
	}

	public Unit UnitFromId(string id)
	{
		// Gives null for an unknown id or for one filtered out in the demo modes.
		if (m_unitDictionary.ContainsKey(id))
		{
			return m_unitDictionary[id];
		}
		return null;
	}

	public SwarmPattern SwarmPatternFromId(string id)
	{
		// An empty id selects the default pattern, while an unknown id gives null.
		if (id == string.Empty) { return m_defaultSwarmPattern; }
		if (m_swarmPatterns.ContainsKey(id))
		{
			return m_swarmPatterns[id];
		}
		return null;
	}

	public List<string> SwarmPatternList()
	{
		List<string> keys = new List<string>(m_swarmPatterns.Keys);
		// Index 0 is the "none" choice, and the loaded ids follow in dictionary order.
		keys.Insert(0, "none");
		return keys;
	}

	public List<EnemyUnit> EnemyUnitsInRangeOfPoint(FVector2 point, FixedPoint range, bool hitsGround, bool hitsFlying)
	{
		List<EnemyUnit> result = new List<EnemyUnit>();
		for (int i = 0; i < m_activeEnemyUnits.Count; ++i)
		{
			EnemyUnit unit = m_activeEnemyUnits[i];
			bool canTarget;
			// A flying enemy counts only when hitsFlying is set, and a ground enemy only when
			// hitsGround is set.
			if (unit.m_isFlying)
			{
				canTarget = hitsFlying;
			}
			else
			{
				canTarget = hitsGround;
			}
			// Range is measured to the edge of the enemy's collider: at distance 5 with radius 1,
			// a range of 4 reaches it. Dead and invulnerable enemies are left out.
			if (unit.m_isAlive && !unit.m_invulnerable && canTarget && ((FVector2.Distance(point, unit.GetPosition()) - unit.m_circleCollider.m_radius) <= range))
			{
				result.Add(unit);
			}
		}
		return result;
	}

	public CakeChunkUnit CakeChunkInSameSquareAsPosition(FVector2 position)
	{
		Grid grid = Grid.Get();
		GridCoords gridCoords = grid.GetGridCoordsFromWorldPosition(position);
		// Returns the first alive, uncarried chunk in that cell, in list order, or null.
		for (int i = 0; i < m_activeCakeChunks.Count; ++i)
		{
			CakeChunkUnit chunk = m_activeCakeChunks[i];
			if (chunk.m_isAlive && chunk.m_carrierUnit == null)
			{
				if (gridCoords == grid.GetGridCoordsFromWorldPosition(chunk.GetPosition()))
				{
					return chunk;
				}
			}
		}
		return null;
	}

	public List<CakeChunkUnit> UnclaimedCakeChunksInSameSquareAsPosition(GridCoords position)
	{
		Grid grid = Grid.Get();
		List<CakeChunkUnit> cakeChunks = new List<CakeChunkUnit>();
		for (int i = 0; i < m_activeCakeChunks.Count; ++i)
		{
			CakeChunkUnit chunk = m_activeCakeChunks[i];
			// Unlike the single lookup, this also leaves out chunks already claimed by a worker,
			// and it returns every match.
			if (chunk.m_isAlive && chunk.m_carrierUnit == null && !chunk.m_claimedByWorker)
			{
				if (position == grid.GetGridCoordsFromWorldPosition(chunk.GetPosition()))
				{
					cakeChunks.Add(chunk);
				}
			}
		}
		return cakeChunks;
	}

	public bool PositionIsInSameGridSquareAsRearmostCakeSlice(FVector2 position)
	{
		if (m_activeCakeChunks.Count == 0) { return false; }
		// Finds the uncarried chunk whose cell lies furthest along the ground path to its
		// destination spawn point, that is, at the highest path index. For example, chunks at
		// indices 3 and 7 select the cell at index 7; on a tie, the earlier chunk in the list
		// wins. Chunks whose cell is not on their path are ignored.
		int highestIndex = -1;
		GridCoords rearmostSliceCoords = null;
		for (int i = 0; i < m_activeCakeChunks.Count; ++i)
		{
			CakeChunkUnit chunk = m_activeCakeChunks[i];
			if (chunk.m_carrierUnit != null) { continue; }
			Pathing path = chunk.GetDestinationSpawnPoint().GetPath(PathingType.ground);
			GridCoords chunkCoords = Grid.Get().GetGridCoordsFromWorldPosition(chunk.GetPosition());
			for (int j = 0; j < path.m_path.Count; ++j)
			{
				if (path.m_path[j] == chunkCoords)
				{
					if (j > highestIndex)
					{
						highestIndex = j;
						rearmostSliceCoords = chunkCoords;
					}
					break;
				}
			}
		}
		GridCoords positionCoords = Grid.Get().GetGridCoordsFromWorldPosition(position);
		if (positionCoords == rearmostSliceCoords)
		{
			return true;
		}
		return false;
	}

	public List<StructureUnit> StructuresMatchingType(StructureUnit sUnit)
	{
		List<StructureUnit> matching = new List<StructureUnit>();
		for (int i = 0; i < m_activeStructureUnits.Count; ++i)
		{
			// Matches on m_id, so every copy of the same prefab is included, whatever its state.
			if (m_activeStructureUnits[i].m_id == sUnit.m_id)
			{
				matching.Add(m_activeStructureUnits[i]);
			}
		}
		return matching;
	}
	public int StructureCount(StructureUnit sUnit)
	{
		// A null or destroyed prefab counts as zero.
		if (!sUnit)
		{
			return 0;
		}
		int count = 0;
		for (int i = 0; i < m_activeStructureUnits.Count; i++)
		{
			// Structures under deconstruction are not counted.
			if (m_activeStructureUnits[i].m_id == sUnit.m_id && m_activeStructureUnits[i].m_state != StructureStates.underDeconstruction)
			{
				count++;
			}
		}
		return count;
	}

	public StructureUnit StructureUnitWithTag(int tag)
	{
		// Negative tags never match; otherwise the first structure carrying the tag is returned.
		if (tag < 0) { return null; }

		for (int i = 0; i < m_activeStructureUnits.Count; ++i)
		{
			if (m_activeStructureUnits[i].m_tag == tag)
			{
				return m_activeStructureUnits[i];
			}
		}
		return null;
	}

	public void TransitionToDay()
	{
		for (int i = 0; i < m_activeStructureUnits.Count; ++i)
		{
			if (m_activeStructureUnits[i].m_isAlive)
			{
				m_activeStructureUnits[i].TransitionToDay();
			}
		}
	}

	public void TransitionToNight()
	{
		// reset creep spawn counter, keeps our tags from rising too high
		m_creepSpawnCounter = 0;
		for (int i = 0; i < m_activeStructureUnits.Count; ++i)
		{
			if (m_activeStructureUnits[i].m_isAlive)
			{
				m_activeStructureUnits[i].TransitionToNight();
			}
		}
	}

	public void UpdateTowerRangesAndCoverage()
	{
		for (int i = 0; i < m_activeStructureUnits.Count; ++i)
		{
			Tower tower = m_activeStructureUnits[i].m_towerComponent;
			if (tower)
			{
				// Only towers whose range depends on pathing recompute that range; every tower
				// then recalculates its coverage.
				if (tower.m_rangeAffectedByPathing)
				{
					tower.UpdateRange();
				}
				tower.RecalculateCoverage();
			}
		}
	}

	public void PushPositionToAllUnitTransforms()
	{
		// sync unit transforms to their positions
		for (int i = 0; i < m_activeEnemyUnits.Count; ++i)
		{
			PushUnitPositionToTransformWithInterpolation(m_activeEnemyUnits[i]);
		}

		// sync carried cake chunks
		for (int i = 0; i < m_activeCakeChunks.Count; ++i)
		{
			Unit carrier = m_activeCakeChunks[i].m_carrierUnit;
			if (carrier)
			{
				// A carried chunk follows its attach point's world position and copies the attach
				// point's local rotation. Without an attach point, it sits at the carrier's
				// logical position.
				if (m_activeCakeChunks[i].m_carrierUnitAttachPoint)
				{
					PushUnitPositionToTransform(m_activeCakeChunks[i], m_activeCakeChunks[i].m_carrierUnitAttachPoint.position);
					m_activeCakeChunks[i].transform.localRotation = m_activeCakeChunks[i].m_carrierUnitAttachPoint.localRotation;
				}
				else
				{
					PushUnitPositionToTransform(m_activeCakeChunks[i], carrier.GetPosition());
				}
			}
		}

		// sync projectiles
		for (int i = 0; i < m_activeProjectileUnits.Count; ++i)
		{
			PushUnitPositionToTransformWithInterpolation(m_activeProjectileUnits[i]);
			m_activeProjectileUnits[i].PushRotationToTransformWithInterpolation();
		}
	}

	public void PushUnitPositionToTransformWithInterpolation(Unit u)
	{
		// Fraction of the fixed step elapsed since the last physics tick, which Vector2.Lerp
		// clamps to the range 0 to 1. For example, with a fixed step of 0.02, Time.time of 10.013
		// and fixedTime of 10.01, it gives 0.15, so the unit is drawn 15% of the way from its last
		// position to its current one.
		float timeDif = (Time.time - Time.fixedTime)/Time.fixedDeltaTime;
		Vector2 interpolatedPosition = Vector2.Lerp(u.GetLastPosition(), u.GetPosition(), timeDif);
		PushUnitPositionToTransform(u, interpolatedPosition);
	}

	public void PushUnitPositionToTransform(Unit u, Vector2 position)
	{
		// Depth starts from y, so it follows vertical position; the type branches below then
		// adjust it or replace it.
		float zValue = position.y;
		if (u is StructureUnit)
		{
			StructureUnit structureUnit = u as StructureUnit;
			// Structures use the bottom edge of their footprint: y of 5 with a footprint height of
			// 2 gives 4 before the offset is added.
			zValue = position.y - (structureUnit.m_footprint.y / 2);
			if (u.GetComponent<Cake>())
			{
				zValue += m_cakeZOffset;
			}
			else if (u.GetComponent<Harvestable>())
			{
				zValue += m_harvestableZOffset;
			}
			else
			{
				zValue += m_structureZOffset;
			}
		}
		else if (u is WorkerUnit)
		{
			WorkerUnit workerUnit = u as WorkerUnit;
			if (workerUnit.m_structureAssignment)
			{
				// An assigned worker is layered relative to its structure's transform instead of
				// its own y; an unassigned worker keeps y.
				zValue = workerUnit.m_structureAssignment.transform.position.z + m_workerZOffset;
			}
		}
		else if (u is EnemyUnit)
		{
			EnemyUnit enemyUnit = u as EnemyUnit;
			if (enemyUnit.m_isFlying)
			{
				// Flyers share one base depth and are separated by tag: tag 300 adds 0.003.
				zValue = m_flyerZ + ((float)enemyUnit.m_tag * 0.00001f);
			}
			else
			{
				zValue += m_enemyZOffset;
			}
		}
		else if (u is CakeChunkUnit)
		{
			zValue += m_cakeChunkZOffset;
		}
		else if (u is ProjectileUnit)
		{
			// Projectiles and spice take fixed layers that ignore their position.
			zValue = m_projectileZLayer;
		}
		else if (u is SpiceUnit)
		{
			zValue = m_spiceZLayer;
		}
		// The per-unit extra offset applies in every case.
		zValue += u.m_extraZOffset;
		u.transform.position = new Vector3(position.x, position.y, zValue);
	}

	private Unit NextAvailableUnitFromPool(string unitID)
	{
		if (!m_unitPool.ContainsKey(unitID)) { return null; }
		List<Unit> units = m_unitPool[unitID];
		for (int i = 0; i < units.Count; ++i)
		{
			// An instance is free only when it is cleaned up and its GameObject is inactive; one
			// still waiting out its death time is not.
			if (units[i].m_cleanedUp && !units[i].gameObject.activeSelf)
			{
				return units[i];
			}
		}
		return null;
	}
	// this function would be called every time a new unit is instantiated into the world,
	// we want the pool to avoid Instantiate/Destroy as much as possible to save CPU cycles
	private void AddUnitToPool(Unit u)
	{
		string unitID = u.m_id;
		if (!m_unitPool.ContainsKey(unitID))
		{
			m_unitPool[unitID] = new List<Unit>();
		}
		m_unitPool[unitID].Add(u);
	}

	public void RemoveUnitFromWaitingToDeactivateList(Unit u)
	{
		if (m_unitsWaitingToDeactivate.Contains(u))
		{
			m_unitsWaitingToDeactivate.Remove(u);
		}
	}
}
