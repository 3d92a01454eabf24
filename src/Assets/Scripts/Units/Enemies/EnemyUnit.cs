/*
 * Moves an enemy along waypoint lists from its spawn point to the cake, where it takes slices and
 * turns around. It then walks the ground list in reverse and steals whatever it carries when the
 * waypoint index drops below zero. SetPath must run before Think, because it fills the path lists,
 * the waypoint index and the current destination that every later step reads. Each Think ticks the
 * buffs, then EvaluateState handles pickups and waypoint arrival before UpdatePosition takes one
 * fixed-time-step move. The Estimate methods replay that same waypoint walk on local copies, so
 * they never change the unit's state. Speed and incoming damage are products over m_enemyBuffs,
 * recomputed by the Update methods.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A Unit subclass whose progress is kept as a waypoint index, a direction flag and two running
/// distances.
/// </summary>
public class EnemyUnit : Unit
{
    /// <summary>
    /// Chooses the list followed while moving forward. Once the unit turns back, destinations
    /// always come from the ground list, whatever this value is.
    /// </summary>
    public PathingType m_pathingType;

    /// <summary>
    /// Turned into a base speed by SpeedFromTier. The same value also feeds StrengthRating and
    /// SpeedValue.
    /// </summary>
    public EnemySpeedTiers m_speedTier = EnemySpeedTiers.tier3Medium;

    /// <summary>
    /// When false, EvaluateState never picks up loose chunks. Reaching the end of the path still
    /// spawns slices through SpawnCakeChunkAndDamageCake.
    /// </summary>
    public bool m_picksUpCake = true;
                /// <summary>
                /// Cap on carried chunks. SpawnCakeChunkAndDamageCake tops the carried count up to
                /// this number, and EvaluateState stops picking up once it is reached.
                /// </summary>
                public int m_maxSlicesCarried = 1;

    /// <summary>
    /// Seconds waited in PickUpCakeComplete. During the wait m_pickingUpCake freezes both movement
    /// and waypoint checks.
    /// </summary>
    public FixedPoint m_cakePickupDelay = (FixedPoint)0.375f;

    /// <summary>
    /// Scales StrengthRating only.
    /// </summary>
    public FixedPoint m_STRFactor = (FixedPoint)1f;
    public Sprite m_creepIcon;
    public CreepAlmanacData m_almanacPage;

    /// <summary>
    /// On Die, each swarm point i spawns m_creeps[i]. The creep list therefore needs at least as
    /// many entries as the point list.
    /// </summary>
    public SwarmPattern m_swarmToSpawnOnDeath;

    public EnemyBuff m_buffToApplyOnSpawn;

    public AudioData m_spawnSound;

    /// <summary>
    /// Parent slots for spice drops. SpawnSpice places the nth spice in the nth slot, and the slot
    /// count caps how many can exist.
    /// </summary>
    public List<Transform> m_spiceTransforms;

    /// <summary>
    /// Grows with every step in UpdatePosition, is copied into swarm children on death, and is
    /// recomputed in UpdatePathingAfterForcedMove.
    /// </summary>
    protected FixedPoint m_distanceTraveled = (FixedPoint)0f;

    /// <summary>
    /// SetPath always fills the ground entry. The only other entry it fills is the one for the
    /// unit's own non-ground pathing type.
    /// </summary>
    protected Dictionary<PathingType, List<FVector2>> m_pathLists = new Dictionary<PathingType, List<FVector2>>();
    /// <summary>
    /// Per-type path lengths built in SetPath from Manhattan segment lengths. They are the totals
    /// behind m_distanceToGoal.
    /// </summary>
    protected Dictionary<PathingType, FixedPoint> m_pathDistances = new Dictionary<PathingType, FixedPoint>();
    /// <summary>
    /// Last valid index of the list currently being walked. A forward walk ends when the index
    /// passes it.
    /// </summary>
    protected int m_pathListLength;
    /// <summary>
    /// Index of the waypoint being approached. It counts up while moving forward and down on the
    /// way back, and falling below zero triggers StealCake.
    /// </summary>
    protected int m_pathCurrentDestinationIndex;
    protected FVector2 m_currentDestination;
    /// <summary>
    /// Set to false once by HeadBackToSpawn and never set back to true outside
    /// InitializeProperties.
    /// </summary>
    protected bool m_movingForward = true;

    /// <summary>
    /// True from PickUpCake until PickUpCakeComplete finishes.
    /// </summary>
    protected bool m_pickingUpCake;
    /// <summary>
    /// Set when SetPath was given explicit waypoints. It lets HeadBackToSpawn turn the unit around
    /// even off the spawn point's own path.
    /// </summary>
    private bool m_dynamicPath;

    public List<EnemyBuff> m_enemyBuffs = new List<EnemyBuff>();

    /// <summary>
    /// While true, UpdateCurrentSpeed forces the animator speed factor to 1 instead of the buff
    /// product.
    /// </summary>
    protected bool m_globalAnimSpeedFactorLocked;

    /// <summary>
    /// True at start only for flyer pathing, and cleared by PickUpCake. While it is true and the
    /// unit is moving forward, loose chunks on the ground are ignored.
    /// </summary>
    public bool m_isFlying { get; protected set; }
    /// <summary>
    /// Remaining route length. UpdatePosition lowers it by each step, and SetPath, HeadBackToSpawn
    /// and UpdatePathingAfterForcedMove reset it.
    /// </summary>
    public FixedPoint m_distanceToGoal { get; protected set; }
    public List<CakeChunkUnit> m_cakeChunks { get; protected set; }
    public SpawnPoint m_spawnPoint { get; private set; }
    public List<Unit> m_spiceSpawned { get; private set; }

    public FixedPoint m_currentSpeed { get; protected set; }
    public FixedPoint m_currentIncomingDamageMultiplier { get; protected set; }
    public FixedPoint m_currentSpeedFactor { get; protected set; }

    /// <summary>
    /// Largest per-axis scatter for a dropped slice. It is multiplied by the slice's index, so
    /// slice 0 never scatters.
    /// </summary>
    static float c_cakeSliceDropOffset = 0.125f;

    /// <summary>
    /// Base speed per tier. UpdatePosition multiplies it by the fixed time step to get a per-tick
    /// step length. A tier without a case returns 0, which EstimateFuturePosition treats as
    /// standing still.
    /// </summary>
    public static FixedPoint SpeedFromTier(EnemySpeedTiers speedTier)
    {
        switch (speedTier)
        {
            case EnemySpeedTiers.tier1Slowest:
                {
                    return (FixedPoint)2f;
                }
            case EnemySpeedTiers.tier2Slow:
                {
                    return (FixedPoint)2.5f;
                }
            case EnemySpeedTiers.tier3Medium:
                {
                    return (FixedPoint)3f;
                }
            case EnemySpeedTiers.tier4Fast:
                {
                    return (FixedPoint)4.5f;
                }
            case EnemySpeedTiers.tier5Fastest:
                {
                    return (FixedPoint)6.5f;
                }
            case EnemySpeedTiers.antQueen:
                {
                    return (FixedPoint)0.5f;
                }
        }
        return (FixedPoint)0;
    }

    /// <summary>
    /// Base initialization runs first. The optional spawn buff is then applied with this unit as
    /// both target and caster, and the spawn sound plays if one is set.
    /// </summary>
    public override void Initialize(bool recalculatePaths = true)
    {
        base.Initialize(recalculatePaths);
        if (m_buffToApplyOnSpawn)
        {
            Buff.CreateBuff(m_buffToApplyOnSpawn, this, this);
        }
        if (m_spawnSound)
        {
            AudioEngine.Play(m_spawnSound);
        }
    }

    /// <summary>
    /// Resets every per-life field after the base properties. m_enemyBuffs is not cleared here, so
    /// the UpdateCurrentSpeed call at the end uses whatever buffs the list still holds.
    /// </summary>
    protected override void InitializeProperties()
    {
        base.InitializeProperties();
        m_distanceToGoal = (FixedPoint)0f;
        m_distanceTraveled = (FixedPoint)0f;
        m_cakeChunks = new List<CakeChunkUnit>();
        m_spawnPoint = null;
        m_currentIncomingDamageMultiplier = (FixedPoint)1;
        m_currentSpeedFactor = (FixedPoint)1;
        m_pathListLength = 0;
        m_pathCurrentDestinationIndex = 0;
        m_movingForward = true;
        m_pickingUpCake = false;
        m_dynamicPath = false;
        m_spiceSpawned = new List<Unit>();
        m_globalAnimSpeedFactorLocked = false;
        if (m_pathingType == PathingType.flyer)
        {
            m_isFlying = true;
        }
        else
        {
            m_isFlying = false;
        }
        UpdateCurrentSpeed();
    }

    /// <summary>
    /// Buffs tick even while stunned or dead. EvaluateState runs before UpdatePosition, so a
    /// waypoint reached on the last tick is swapped for the next one before this tick's move.
    /// </summary>
    public override void Think()
    {
        base.Think();
        for (var i = 0; i < m_enemyBuffs.Count; ++i)
        {
            m_enemyBuffs[i].Think();
        }
        if (m_stunned)
        {
            return;
        }
        if (!m_isAlive)
        {
            return;
        }
        EvaluateState();
        UpdatePosition();
    }

    public override void TakeDamage(int amount, Unit caster, DamageType dmgType, bool ignoreInvulnerable = false)
    {
        // Only positive damage is scaled, and the result is floored. For example, 10 damage with a
        // 0.75 multiplier becomes 7. Zero or negative amounts pass through unchanged.
        if (amount > 0)
        {
            amount = FixedPoint.FloorToInt((FixedPoint)amount * m_currentIncomingDamageMultiplier);
        }
        base.TakeDamage(amount, caster, dmgType, ignoreInvulnerable);
    }

    /// <summary>
    /// Slices are dropped before the cake check, except by CrabApple. Each swarm child then
    /// inherits the parent's path progress, so it continues from the same point on the route
    /// instead of starting over.
    /// </summary>
    public override void Die()
    {
        UnitSystem us = UnitSystem.Get();
        if (!(this is CrabApple))
        {
            DropCakeSlices();
        }
        // True when the cake has no HP left and this unit dies in the same grid square as the
        // rearmost slice.
        bool killedAtCake = us.m_cakeUnit.m_currentHP == 0 && us.PositionIsInSameGridSquareAsRearmostCakeSlice(GetPosition());
        if (m_swarmToSpawnOnDeath)
        {
            for (var i = 0; i < m_swarmToSpawnOnDeath.m_swarmPoints.Count; ++i)
            {
                EnemyUnit creep = m_swarmToSpawnOnDeath.m_creeps[i];
                FVector2 offset = (FVector2)m_swarmToSpawnOnDeath.m_swarmPoints[i].position;
                EnemyUnit e = us.SpawnUnit(creep, GetPosition(), true) as EnemyUnit;
                // SetPath resets the child to the start of the path with index 1. The lines below
                // therefore overwrite its progress and position with the parent's.
                e.SetPath(m_spawnPoint, offset);
                e.m_distanceToGoal = m_distanceToGoal;
                e.m_distanceTraveled = m_distanceTraveled;
                e.m_pathCurrentDestinationIndex = m_pathCurrentDestinationIndex;
                e.m_movingForward = m_movingForward;
                e.SetPosition(GetPosition() + offset);
                e.UpdateLastPosition();
                us.PushUnitPositionToTransform(e, (Vector2)e.GetPosition());
                // With the cake gone and the parent still short of the path's end, the child turns
                // back at once. HeadBackToSpawn does nothing if the copied direction is already
                // backward.
                if (m_pathCurrentDestinationIndex < m_pathListLength && killedAtCake)
                {
                    e.HeadBackToSpawn();
                }

                e.UpdateCurrentDestination(); // need to do this so that if we don't HeadBackToSpawn that we update our facing direction
            }
        }
        base.Die();
    }

    /// <summary>
    /// Spice that is still attached and alive is re-parented to the UnitSystem transform, keeping
    /// its world position, and takes this unit's scale. This means it outlives the enemy. The spice
    /// tutorial then shows if the player has never clicked a spice and any spice is active.
    /// </summary>
    public override void Deactivate()
    {
        UnitSystem us = UnitSystem.Get();
        for (int i = 0; i < m_spiceSpawned.Count; ++i)
        {
            if (m_spiceSpawned[i] && m_spiceSpawned[i].m_isAlive)
            {
                m_spiceSpawned[i].transform.SetParent(us.transform, true);
                m_spiceSpawned[i].transform.localScale = transform.localScale;
            }
        }
        m_spiceSpawned.Clear();
        if (!PlayerProgress.HasClickedOnFirstSpice() && us.m_activeSpiceUnits.Count > 0)
        {
            UISystem.Get().m_resourcesPanel.ShowSpiceTutorial1();
        }
        base.Deactivate();
    }

    public override void Reset()
    {
        // Base reset runs first. After it, a dynamicGround unit goes back to plain ground pathing,
        // so a later SetPath without waypoints will not take the dynamicGround branch.
        base.Reset();
        if (m_pathingType == PathingType.dynamicGround)
        {
            // HACK force it back to ground
            m_pathingType = PathingType.ground;
        }
    }

    /// <summary>
    /// The step is the fixed time step times m_currentSpeed, clamped so it never passes the
    /// destination. Landing exactly on the waypoint is what lets EvaluateState's zero-distance test
    /// succeed. Carried chunks are then moved to the new position.
    /// </summary>
    protected virtual void UpdatePosition()
    {
        if (m_pickingUpCake)
        {
            return;
        }
        FVector2 oldPos = GetPosition();
        FVector2 newPos = FVector2.MoveTowardsClamped(oldPos, m_currentDestination, GameConstants.C_FIXED_TIME_STEP * m_currentSpeed);
        FixedPoint distanceMoved = FVector2.Distance(oldPos, newPos);
        m_distanceTraveled += distanceMoved;
        m_distanceToGoal -= distanceMoved;
        SetPosition(newPos);
        UpdateCakePosition();
    }

    public void SpawnSpice()
    {
        // Stops once every spice slot is filled.
        if (m_spiceSpawned.Count >= m_spiceTransforms.Count)
        {
            return;
        }
        UnitSystem us = UnitSystem.Get();
        Unit spice = us.SpawnUnit(us.m_spiceDropPrefab, new FVector2(), false);
        spice.transform.SetParent(m_spiceTransforms[m_spiceSpawned.Count], false);
        Vector3 localScale = m_spriteRenderer.transform.localScale;
        // Uses the reciprocal of the sprite renderer's scale, with a zero axis treated as 1 to
        // avoid dividing by zero. For example, a sprite scale of 2 gives a spice scale of 0.5.
        spice.transform.localScale = new Vector3(1f / (localScale.x == 0 ? 1f : localScale.x), 1f / (localScale.y == 0 ? 1f : localScale.y), 1f);
        m_spiceSpawned.Add(spice);
    }

    /// <summary>
    /// Floor of speed times max HP times m_STRFactor. For example, tier3Medium (3) with 10 HP and a
    /// factor of 1 gives 30.
    /// </summary>
    public virtual int StrengthRating()
    {
        return (FixedPoint.FloorToInt(SpeedFromTier(m_speedTier) * (FixedPoint)m_maxHP * m_STRFactor));
    }

    /// <summary>
    /// Formats the base tier speed to one decimal in the game's culture, for example "2.5" for
    /// tier2Slow where the decimal separator is a period.
    /// </summary>
    public virtual string SpeedValue()
    {
        return SpeedFromTier(m_speedTier).ToString("N1", GameStrings.m_cultureInfo);
    }

    /// <summary>
    /// Falls back to the sprite currently shown when no icon is assigned.
    /// </summary>
    public Sprite CreepIcon()
    {
        if (m_creepIcon)
        {
            return m_creepIcon;
        }
        else
        {
            return m_spriteRenderer.sprite;
        }
    }

    /// <summary>
    /// The current index must be valid for the chosen list: the unit's own type while moving
    /// forward, the ground list while moving back. Facing snaps to the nearest cardinal direction
    /// toward the new destination.
    /// </summary>
    protected void UpdateCurrentDestination()
    {
        if (m_movingForward)
        {
            m_currentDestination = m_pathLists[m_pathingType][m_pathCurrentDestinationIndex];
        }
        else
        {
            m_currentDestination = m_pathLists[PathingType.ground][m_pathCurrentDestinationIndex];
        }
        SetFacing(Util.ClosestCardinalDirectionFromAngle(Util.AngleBetweenPoints(GetPosition(), m_currentDestination)));
    }

    /// <summary>
    /// Runs only once per life. m_movingForward is cleared before the on-path check. A unit that
    /// fails that check still stops moving forward but keeps its current destination, and later
    /// steps count down through the ground list.
    /// </summary>
    protected virtual void HeadBackToSpawn()
    {
        if (!m_movingForward)
        {
            return;
        }
        m_movingForward = false;

        // A CaterpillarButterfly in butterfly state skips the on-path check, just as dynamic paths
        // do.
        bool isButterfly = false;
        if (this is CaterpillarButterfly) {
            var cBfly = this as CaterpillarButterfly;
            isButterfly = cBfly.m_caterpillarState == CaterpillarButterflyState.butterfly;
        }

        if (!isButterfly && !m_dynamicPath && !m_spawnPoint.GridCoordIsOnPath(Grid.Get().GetGridCoordsFromWorldPosition(GetPosition()), m_pathingType))
        {
            return;
        }

        // The index is at most the length when the turn happens mid-route, after picking up a
        // loose chunk. It is above the length when the unit has walked past the end of its list.
        if (m_pathCurrentDestinationIndex <= m_pathListLength)
        {
            // These types walk a forward list that differs from the ground list. Their index is
            // therefore rebuilt on the ground list by walking the ground grid path up to the
            // current square.
            if (m_pathingType == PathingType.grasshopper || m_pathingType == PathingType.dynamicGround)
            {
                m_pathListLength = m_pathLists[PathingType.ground].Count - 1;
                //Find how far you are from where you are supposed to end up. Set that to be your distance to goal

                GridCoords currentSquare = Grid.Get().GetGridCoordsFromWorldPosition(GetPosition());
                List<GridCoords> path = m_spawnPoint.GetPath(PathingType.ground).m_path;

                // The loop counts the ground waypoints met before the current square and records
                // the square's position along the path. For example, with waypoints at path cells
                // 0 and 4 and the unit on cell 6, the counts come out as 2 and 6. After the
                // decrement below, the unit heads for ground entry 1.
                int cameFromPathsIndex = 0;
                int cameFromTotalIndex = 0;
                List<GridCoords> waypoints = m_spawnPoint.m_pathWaypoints[PathingType.ground];
                //Get the path we came from, that is, the ground pathmaking position.
                for (int i = 0; i < path.Count; i++)
                {
                    if (path[i] == currentSquare)
                    {
                        cameFromTotalIndex = i;
                        break;
                    }
                    else if (path[i] == waypoints[cameFromPathsIndex])
                    {
                        cameFromPathsIndex += 1;
                    }
                }

                m_pathCurrentDestinationIndex = cameFromPathsIndex;
                // Remaining distance becomes the number of grid cells back along the ground path,
                // not a summed segment length.
                m_distanceToGoal = (FixedPoint)cameFromTotalIndex;

               
            }
            else
            {
                // For ground and flyer units turning mid-route, the way back is as long as the
                // distance already walked.
                m_distanceToGoal = m_distanceTraveled;
            }
        }
        else
        {
            // At the end of the path, non-ground units switch to the ground list with index one
            // past its end. The decrement below then lands on the last ground entry. Ground units
            // already hold that index from AdvanceToNextWaypoint.
            if (m_pathingType != PathingType.ground)
            {
                m_pathListLength = m_pathLists[PathingType.ground].Count - 1;
                m_pathCurrentDestinationIndex = m_pathListLength + 1;
            }
        }
        m_pathCurrentDestinationIndex--;
        UpdateCurrentDestination();
    }

    /// <summary>
    /// Spawns chunks until the carried count reaches the cap, and each chunk costs the cake 1 HP.
    /// Spawning stops once the cake reaches 0. For example, with a cap of 3, 1 slice held and 1
    /// cake HP, one chunk spawns. The sound plays even when nothing spawns.
    /// </summary>
    protected virtual void SpawnCakeChunkAndDamageCake()
    {
        UnitSystem us = UnitSystem.Get();
        for (var i = m_cakeChunks.Count; i < m_maxSlicesCarried; ++i)
        {
            if (us.m_cakeUnit.m_currentHP > 0)
            {
                Unit spawn = us.SpawnUnit(us.m_cakeChunkPrefab, GetPosition(), false);
                CakeChunkUnit cUnit = spawn.GetComponent<CakeChunkUnit>();

                // Each spawned chunk starts its own pickup coroutine. Only the first one's
                // HeadBackToSpawn call has any effect, because the unit is already moving back
                // after that.
                PickUpCake(cUnit);
                us.m_cakeUnit.TakeDamage(1,this, DamageType.normal);
            }
        }
        AudioEngine.Play(us.m_pickUpCakeSound);
    }

    /// <summary>
    /// Attaches the chunk at the next attach point and freezes movement. It also clears m_isFlying,
    /// so from now on the unit counts as a ground unit for pickups.
    /// </summary>
    protected virtual void PickUpCake(CakeChunkUnit cUnit)
    {
        cUnit.SetCarrierUnit(this, NextCakeAttachPoint());
        m_cakeChunks.Add(cUnit);
        m_pickingUpCake = true;
        m_isFlying = false;
        StartCoroutine(PickUpCakeComplete());
    }

    /// <summary>
    /// Waits in scaled time through WaitForSeconds, then unfreezes the unit, sets the animator's
    /// hasCake flag and turns it back toward spawn.
    /// </summary>
    protected virtual IEnumerator PickUpCakeComplete()
    {
        yield return new WaitForSeconds((float)m_cakePickupDelay);
        m_pickingUpCake = false;
        AnimationSystem.SetParamBool(m_animator, AnimParams.hasCake, true);
        HeadBackToSpawn();
    }

    public void UpdateCakePosition()
    {
        for (var i = 0; i < m_cakeChunks.Count; ++i)
        {
            m_cakeChunks[i].SetPosition(GetPosition());
        }
    }

    /// <summary>
    /// CakeStolen is reported once per carried chunk, then the unit removes itself. A unit that
    /// reaches spawn empty-handed is just removed.
    /// </summary>
    protected void StealCake()
    {
        for (var i = 0; i < m_cakeChunks.Count; ++i)
        {
            m_cakeChunks[i].Remove(false);
            GameSystem.Get().CakeStolen(this);
        }
        Remove(true);
    }

    /// <summary>
    /// Each chunk is made visible again and placed on or next to the ground path, then released by
    /// its carrier. Afterwards the cake absorbs any slices inside its footprint, and the carried
    /// list is emptied.
    /// </summary>
    public virtual void DropCakeSlices()
    {
        UnitSystem us = UnitSystem.Get();
        for (var i = 0; i < m_cakeChunks.Count; ++i)
        {
            m_cakeChunks[i].m_spriteRenderer.enabled = true;
            FVector2 pos = GetPosition();
            // The scatter grows with the slice index. For example, slice 2 lands within ±0.25 on
            // each axis, while slice 0 stays exactly on the carrier.
            FVector2 randomOffset = new FVector2(
                                        (FixedPoint)(Random.Range(-c_cakeSliceDropOffset, c_cakeSliceDropOffset) * i),
                                        (FixedPoint)(Random.Range(-c_cakeSliceDropOffset, c_cakeSliceDropOffset) * i)
                                    );
            GridCoords currentSquare = Grid.Get().GetGridCoordsFromWorldPosition(pos);
            GridCoords adjustedSquare = currentSquare;
            // Off the ground path, the slice moves to whichever of the four orthogonal neighbours
            // on the path has the nearest centre. If no neighbour is on the path, it stays in the
            // current square.
            if (!m_spawnPoint.GridCoordIsOnPath(currentSquare, PathingType.ground)) 
            {
                GridCoords tester = new GridCoords();
                List<GridCoords> onPath = new List<GridCoords>();
                tester =  currentSquare + new GridCoords(0, 1);
                if (m_spawnPoint.GridCoordIsOnPath(tester, PathingType.ground)) 
                {
                    onPath.Add(tester);
                }
                tester =  currentSquare + new GridCoords(0, -1);
                if (m_spawnPoint.GridCoordIsOnPath(tester, PathingType.ground)) 
                {
                    onPath.Add(tester);
                }
                tester =  currentSquare + new GridCoords(-1, 0);
                if (m_spawnPoint.GridCoordIsOnPath(tester, PathingType.ground)) 
                {
                    onPath.Add(tester);
                }
                tester =  currentSquare + new GridCoords(1, 0);
                if (m_spawnPoint.GridCoordIsOnPath(tester, PathingType.ground)) 
                {
                    onPath.Add(tester);
                }
                FixedPoint closestDist = FixedPoint.maxValue;
                FixedPoint currentDist;
                for (var j = 0; j < onPath.Count; ++j)
                {
                    currentDist = FVector2.Distance(pos, Grid.Get().WorldPositionForCenterOfGridBox(onPath[j]));
                    if (currentDist < closestDist)
                    {
                        adjustedSquare = onPath[j];
                        closestDist = currentDist;
                    }
                }
            } 
            // Clamps the slice to the range from the square's coordinates to those plus 0.96875 on
            // each axis, which keeps it short of the next square's edge.
            FVector2 newPos = FVector2.Clamp(pos + randomOffset, (FVector2)adjustedSquare, (FVector2)adjustedSquare + new FVector2((FixedPoint)0.96875f, (FixedPoint)0.96875f));
            m_cakeChunks[i].SetPosition(newPos);
            m_cakeChunks[i].transform.localEulerAngles = new Vector3(0f, 0f, 0f);
            us.PushUnitPositionToTransform(m_cakeChunks[i], (Vector2)newPos);
            // Releases the chunk by clearing its carrier unit and attach point.
            m_cakeChunks[i].SetCarrierUnit(null, null);
        }
        us.m_cakeUnit.m_cakeComponent.AbsorbCakeSlicesWithinFootprint();
        m_cakeChunks.Clear();
    }

    /// <summary>
    /// The ground list is always built, because every return trip walks it. Explicit waypoints
    /// replace the spawn point's waypoints for non-ground types. The chosen list needs at least two
    /// entries, since the unit is placed on entry 0 and heads to entry 1.
    /// </summary>
    public virtual void SetPath(SpawnPoint spawnPoint, FVector2 offset, List<GridCoords> dynamicPathWaypoints = null)
    {
        m_spawnPoint = spawnPoint;
        m_pathLists[PathingType.ground] = Util.ComputePathList(spawnPoint.m_pathWaypoints[PathingType.ground], offset);
        m_pathDistances[PathingType.ground] = (FixedPoint)0;
        for (var i = 0; i < m_pathLists[PathingType.ground].Count - 1; ++i)
        {
            // Walks each consecutive waypoint pair and adds its Manhattan segment length.
            m_pathDistances[PathingType.ground].FastAdd(FVector2.FastManhattanDistance(m_pathLists[PathingType.ground][i], m_pathLists[PathingType.ground][i + 1]));
        }
        switch (m_pathingType)
        {
            case PathingType.ground:
                m_pathListLength = m_pathLists[PathingType.ground].Count - 1;
                // Ground units walk the same list out and back, so the total is twice its length.
                m_distanceToGoal = m_pathDistances[PathingType.ground] * (FixedPoint)2;
                SetPosition(m_pathLists[PathingType.ground][0]);
                break;
            case PathingType.flyer:
                if (dynamicPathWaypoints == null)
                {
                    m_pathLists[PathingType.flyer] = Util.ComputePathList(spawnPoint.m_pathWaypoints[PathingType.flyer], offset);
                }
                else
                {
                    m_pathLists[PathingType.flyer] = Util.ComputePathList(dynamicPathWaypoints, offset);
                    m_dynamicPath = true;
                }
                m_pathDistances[PathingType.flyer] = (FixedPoint)0;
                for (var i = 0; i < m_pathLists[PathingType.flyer].Count - 1; ++i)
                {
                    m_pathDistances[PathingType.flyer].FastAdd(FVector2.FastManhattanDistance(m_pathLists[PathingType.flyer][i], m_pathLists[PathingType.flyer][i + 1]));
                }
                m_pathListLength = m_pathLists[PathingType.flyer].Count - 1;
                // Flyers fly out on their own list and walk home on the ground list, so the two
                // lengths are added.
                m_distanceToGoal = (m_pathDistances[PathingType.ground] + m_pathDistances[PathingType.flyer]);
                SetPosition(m_pathLists[PathingType.flyer][0]);
                break;
            case PathingType.grasshopper:
                if (dynamicPathWaypoints == null)
                {
                    m_pathLists[PathingType.grasshopper] = Util.ComputePathList(spawnPoint.m_pathWaypoints[PathingType.grasshopper], offset);
                }
                else
                {
                    m_pathLists[PathingType.grasshopper] = Util.ComputePathList(dynamicPathWaypoints, offset);
                    m_dynamicPath = true;
                }
                m_pathDistances[PathingType.grasshopper] = (FixedPoint)0;
                for (var i = 0; i < m_pathLists[PathingType.grasshopper].Count - 1; ++i)
                {
                    m_pathDistances[PathingType.grasshopper].FastAdd(FVector2.FastManhattanDistance(m_pathLists[PathingType.grasshopper][i], m_pathLists[PathingType.grasshopper][i + 1]));
                }
                m_pathListLength = m_pathLists[PathingType.grasshopper].Count - 1;
                m_distanceToGoal = (m_pathDistances[PathingType.ground] + m_pathDistances[PathingType.grasshopper]);
                SetPosition(m_pathLists[PathingType.grasshopper][0]);
                break;
            // This case expects dynamicPathWaypoints to be supplied.
            case PathingType.dynamicGround:
                if (dynamicPathWaypoints == null)
                {
                    print("ERROR EnemyUnit set to dynamic ground path, but not given dynamic path waypoints.");
                }
                m_pathLists[PathingType.dynamicGround] = Util.ComputePathList(dynamicPathWaypoints, offset);
                m_dynamicPath = true;
                m_pathDistances[PathingType.dynamicGround] = (FixedPoint)0;
                for (var i = 0; i < m_pathLists[PathingType.dynamicGround].Count - 1; ++i)
                {
                    m_pathDistances[PathingType.dynamicGround].FastAdd(FVector2.FastManhattanDistance(m_pathLists[PathingType.dynamicGround][i], m_pathLists[PathingType.dynamicGround][i + 1]));
                }
                m_pathListLength = m_pathLists[PathingType.dynamicGround].Count - 1;
                m_distanceToGoal = (m_pathDistances[PathingType.ground] + m_pathDistances[PathingType.dynamicGround]);
                SetPosition(m_pathLists[PathingType.dynamicGround][0]);
                break;
        }
        // Syncs the last position and the transform right away, so the unit renders at the path
        // start.
        UpdateLastPosition();
        UnitSystem.Get().PushUnitPositionToTransform(this, (Vector2)GetPosition());
        m_pathCurrentDestinationIndex = 1;
        UpdateCurrentDestination();
    }

    /// <summary>
    /// A pickup needs all of these: the unit picks up cake, is not already picking up, is under its
    /// cap, and is either grounded or returning. Arrival is an exact zero-distance test, which
    /// works because UpdatePosition clamps onto the destination.
    /// </summary>
    protected virtual void EvaluateState()
    {
        UnitSystem us = UnitSystem.Get();
        if (m_picksUpCake && !m_pickingUpCake)
        {
            if (m_cakeChunks.Count < m_maxSlicesCarried)
            {
                if (!m_isFlying || !m_movingForward)
                {
                    CakeChunkUnit cUnit = us.CakeChunkInSameSquareAsPosition(GetPosition());
                    if (cUnit)
                    {
                        PickUpCake(cUnit);
                    }
                }
            }
        }
        if (!m_pickingUpCake)
        {
            if (FVector2.Distance(GetPosition(), m_currentDestination) == (FixedPoint)0)
            {
                AdvanceToNextWaypoint();
            }
        }
    }

    /// <summary>
    /// Going forward past the last index takes slices if the cake has HP, then turns around; with
    /// an empty cake the unit returns empty-handed. Going back below index 0 steals the cake.
    /// </summary>
    protected virtual void AdvanceToNextWaypoint()
    {
        UnitSystem us = UnitSystem.Get();

        if (m_movingForward)
        {
            m_pathCurrentDestinationIndex++;
            if (m_pathCurrentDestinationIndex > m_pathListLength)
            {
                if (us.m_cakeUnit.m_currentHP > 0)
                {
                    SpawnCakeChunkAndDamageCake();
                }
                // The immediate call turns the unit now. Later HeadBackToSpawn calls from pickup
                // coroutines return early, but movement stays frozen until the pickup delay ends.
                HeadBackToSpawn();
            }
            else
            {
                UpdateCurrentDestination();
            }
        }
        else
        {
            m_pathCurrentDestinationIndex--;
            if (m_pathCurrentDestinationIndex < 0)
            {
                StealCake();
            }
            else
            {
                UpdateCurrentDestination();
            }
        }
    }

    /// <summary>
    /// If a forced move left the unit outside currentSquare, the unit is clamped back into that
    /// square, and its transform and chunks are resynced. Distance to goal is then rebuilt from the
    /// unit's position on its current list.
    /// </summary>
    public void UpdatePathingAfterForcedMove(GridCoords currentSquare)
    {
        GridCoords curGrid = Grid.Get().GetGridCoordsFromWorldPosition(GetPosition());
        if (curGrid != currentSquare)
        {
            SetPosition(FVector2.Clamp(GetPosition(), (FVector2)currentSquare, (FVector2)(currentSquare + new GridCoords(1, 1))));
            UpdateLastPosition();
            UnitSystem.Get().PushUnitPositionToTransform(this, (Vector2)GetPosition());
            UpdateCakePosition();
        }
        List<FVector2> path;
        if(m_movingForward)
        {
            path = m_pathLists[m_pathingType];
        }
        else
        {
            path = m_pathLists[PathingType.ground];
        }
        m_distanceToGoal = (FixedPoint)0;

        // Forward: the remaining segments of the active list plus the whole ground return.
        // Backward: the ground segments before the current index. For example, with segments of 3
        // and 4 before index 2 and the unit 1 short of waypoint 2, the total is 8. These segments
        // use straight-line distance, while SetPath totals use Manhattan distance.
        if (m_movingForward)
        {
            for (var i = m_pathCurrentDestinationIndex; i < path.Count - 1; ++i)
            {
                m_distanceToGoal += FVector2.Distance(path[i], path[i + 1]);
            }
            m_distanceToGoal += m_pathDistances[PathingType.ground];
        }
        else
        {
            for (var i = 0; i < m_pathCurrentDestinationIndex; ++i)
            {
                m_distanceToGoal += FVector2.Distance(path[i], path[i + 1]);
            }
        }
        m_distanceToGoal += FVector2.Distance(GetPosition(), path[m_pathCurrentDestinationIndex]);
        FixedPoint totalDistance;
        // Flyers total their flyer and ground lengths. Every other type uses twice the ground
        // length.
        if (m_pathingType == PathingType.flyer)
        {
            totalDistance = (m_pathDistances[PathingType.ground] + m_pathDistances[PathingType.flyer]);
        }
        else
        {
            totalDistance = m_pathDistances[PathingType.ground] * (FixedPoint)2;
        }
        m_distanceTraveled = totalDistance - m_distanceToGoal;
    }

    /// <summary>
    /// Simulates movement for the given time on copies of the path state. Zero speed or
    /// dynamicGround pathing returns the current position unchanged.
    /// </summary>
    public virtual FVector2 EstimateFuturePosition(FixedPoint time)
    {
        if (m_currentSpeed == (FixedPoint)0)
        {
            return (GetPosition());
        }
        if (m_pathingType == PathingType.dynamicGround)
        {
            return (GetPosition());
        }
        FVector2 pos;
        FixedPoint timeRemaining = time;

        FVector2 posCheck = GetPosition();
        FVector2 dest = m_currentDestination;
        int destIndex = m_pathCurrentDestinationIndex;
        int pathLength = m_pathListLength;
        bool movingForward = m_movingForward;

        FixedPoint distToDest;
        FixedPoint timeToPathSquare;
        while (true)
        {
            distToDest = FVector2.Distance(posCheck, dest);
            timeToPathSquare = distToDest / m_currentSpeed;
            // if this enemy is going to get to the next path square before the time we're checking
            // we assume 1 squ at a time, so find out where it goes past the destination, record that position
            // then find where it should go with the rest of the time until we run out of time
            if (timeToPathSquare < timeRemaining)
            {
                posCheck = dest;
                if (movingForward)
                {
                    destIndex++;
                }
                else
                {
                    destIndex--;
                }
                // Going past the end flips the direction, as HeadBackToSpawn does. For a ground
                // unit the index lands on the waypoint just reached, so the next loop sees zero
                // distance and steps back.
                if (destIndex > pathLength)
                {
                    movingForward = false;
                    if (m_pathingType == PathingType.flyer)
                    {
                        pathLength = m_pathLists[PathingType.ground].Count - 1;
                        destIndex = pathLength + 1;
                    }
                    destIndex--;
                }
                else if (destIndex < 0)
                {
                    // Reaching spawn ends the estimate at the start of the ground list, even if
                    // time remains.
                    pos = m_pathLists[PathingType.ground][0];
                    break;
                }
                // Only flyers moving forward read their own list. Every other case reads ground
                // entries.
                if (m_pathingType == PathingType.flyer && movingForward)
                {
                    dest = m_pathLists[PathingType.flyer][destIndex];
                }
                else
                {
                    dest = m_pathLists[PathingType.ground][destIndex];
                }
                timeRemaining -= timeToPathSquare;
            }
            // if the enemy will not make it to the next path square, just find it's expected destination
            else
            {
                pos = FVector2.MoveTowardsClamped(posCheck, dest, timeRemaining * m_currentSpeed);
                break;
            }
        }
        return pos;
    }

    /// <summary>
    /// Same walk as EstimateFuturePosition, but with a distance budget instead of time times speed.
    /// It has no zero-speed or dynamicGround shortcut.
    /// </summary>
    public FVector2 EstimateFuturePositionUsingDistance(FixedPoint distance)
    {
        FVector2 pos;
        FixedPoint distanceRemaining = distance;

        FVector2 posCheck = GetPosition();
        FVector2 dest = m_currentDestination;
        int destIndex = m_pathCurrentDestinationIndex;
        int pathLength = m_pathListLength;
        bool movingForward = m_movingForward;

        FixedPoint distToDest;
        while (true)
        {
            distToDest = FVector2.Distance(posCheck, dest);
            // if this enemy is going to get to the next path square before the time we're checking
            // we assume 1 squ at a time, so find out where it goes past the destination, record that position
            // then find where it should go with the rest of the time until we run out of time
            if (distToDest < distanceRemaining)
            {
                posCheck = dest;
                if (movingForward)
                {
                    destIndex++;
                }
                else
                {
                    destIndex--;
                }
                if (destIndex > pathLength)
                {
                    movingForward = false;
                    if (m_pathingType == PathingType.flyer)
                    {
                        pathLength = m_pathLists[PathingType.ground].Count - 1;
                        destIndex = pathLength + 1;
                    }
                    destIndex--;
                }
                else if (destIndex < 0)
                {
                    pos = m_pathLists[PathingType.ground][0];
                    break;
                }
                if (m_pathingType == PathingType.flyer && movingForward)
                {
                    dest = m_pathLists[PathingType.flyer][destIndex];
                }
                else
                {
                    dest = m_pathLists[PathingType.ground][destIndex];
                }
                distanceRemaining -= distToDest;
            }
            // if the enemy will not make it to the next path square, just find it's expected destination
            else
            {
                pos = FVector2.MoveTowardsClamped(posCheck, dest, distanceRemaining);
                break;
            }
        }
        return pos;
    }

    /// <summary>
    /// Walks back along the route already covered and returns that position, the direction the unit
    /// had there, and the index it was heading to. While moving forward, the first target is the
    /// previous waypoint, clamped to 0. While returning, it is the next waypoint, switching to
    /// forward on the last list entry if that goes past the end.
    /// </summary>
    public PreviousPositionData EstimatePreviousPositionUsingDistance(FixedPoint distance)
    {
        FVector2 pos;
        
        FixedPoint distanceRemaining = distance;

        FVector2 posCheck = GetPosition();
        int pathLength = m_pathListLength;
        bool movingForward = m_movingForward;

        FVector2 dest;
        int destIndex;
        if (movingForward)
        {
            destIndex = m_pathCurrentDestinationIndex - 1;
            if (destIndex < 0)
            {
                destIndex = 0;
            }
            if (m_pathingType == PathingType.flyer && movingForward)
            {
                dest = m_pathLists[PathingType.flyer][destIndex];
            }
            else
            {
                dest = m_pathLists[PathingType.ground][destIndex];
            }
        }
        else
        {
            destIndex = m_pathCurrentDestinationIndex + 1;
            // Past the end of the ground list, the earlier position lies on the forward leg. For
            // flyers this is the last flyer entry.
            if (destIndex > pathLength)
            {
                movingForward = true;
                if (m_pathingType == PathingType.flyer)
                {
                    pathLength = m_pathLists[PathingType.flyer].Count - 1;
                }

                destIndex = pathLength;
            }
            if (m_pathingType == PathingType.flyer && movingForward)
            {
                dest = m_pathLists[PathingType.flyer][destIndex];
            }
            else
            {
                dest = m_pathLists[PathingType.ground][destIndex];
            }
        }
        FixedPoint distToDest;
        while (true)
        {
            distToDest = FVector2.Distance(posCheck, dest);
            if (distToDest < distanceRemaining)
            {
                if (movingForward)
                {
                    destIndex--;
                }
                else
                {
                    destIndex++;
                }
                // Stepping backward across the turnaround point switches the walk onto the forward
                // list.
                if (destIndex > pathLength)
                {
                    movingForward = true;
                    if (m_pathingType == PathingType.flyer)
                    {
                        pathLength = m_pathLists[PathingType.flyer].Count - 1;
                    }
                    destIndex = pathLength;
                }
                else if (destIndex < 0)
                {
                    // Very close, but not quite there
                    if (distToDest == (FixedPoint)0)
                    {
                        // Nudges 0.0625 toward ground entry 1 when already sitting on the start.
                        posCheck = FVector2.MoveTowards(posCheck, m_pathLists[PathingType.ground][1], (FixedPoint)0.0625f);
                    }

                    destIndex = 0;
                    pos = FVector2.MoveTowards(posCheck, dest, distanceRemaining);
                    break;
                }
                posCheck = dest;
                if (m_pathingType == PathingType.flyer && movingForward)
                {
                    dest = m_pathLists[PathingType.flyer][destIndex];
                }
                else
                {
                    dest = m_pathLists[PathingType.ground][destIndex];
                }
                distanceRemaining -= distToDest;
            }
            // if the enemy will not make it to the next path square, just find it's expected destination
            else
            {
                pos = FVector2.MoveTowardsClamped(posCheck, dest, distanceRemaining);
                break;
            }
        }
        PreviousPositionData data = new PreviousPositionData();
        data.position = pos;
        data.movingForward = movingForward;
        // Converts the waypoint last walked back to into the index the unit would have been
        // heading to. For example, moving forward and stopping short of waypoint 2 gives 3.
        if (movingForward)
        {
            data.destinationIndex = destIndex + 1;
        }
        else
        {
            data.destinationIndex = destIndex - 1;
        }
        return data;
    }

    /// <summary>
    /// Speed is the base tier speed times every buff's speed factor. For example, 3 × 0.5 × 2 gives
    /// 3 with a factor of 1. The animator receives that factor unless it is locked, in which case
    /// it gets 1.
    /// </summary>
    public virtual void UpdateCurrentSpeed()
    {
        m_currentSpeed = EnemyUnit.SpeedFromTier(m_speedTier);
        m_currentSpeedFactor = (FixedPoint)1;
        for (var i = 0; i < m_enemyBuffs.Count; ++i)
        {
            m_currentSpeed *= m_enemyBuffs[i].m_speedFactor;
            m_currentSpeedFactor *= m_enemyBuffs[i].m_speedFactor;
        }
        if (!m_globalAnimSpeedFactorLocked)
        {
            AnimationSystem.SetGlobalAnimSpeedFactor(m_animator, (float)m_currentSpeedFactor);
        }
        else
        {
            AnimationSystem.SetGlobalAnimSpeedFactor(m_animator, 1f);
        }
    }

    /// <summary>
    /// Rebuilt from 1 on each call, so repeated calls do not compound. TakeDamage reads the result.
    /// </summary>
    public void UpdateCurrentIncomingDamageMultiplier()
    {
        m_currentIncomingDamageMultiplier = (FixedPoint)1f;
        for (var i = 0; i < m_enemyBuffs.Count; ++i)
        {
            m_currentIncomingDamageMultiplier *= m_enemyBuffs[i].m_incomingDamageMultiplier;
        }
    }

    /// <summary>
    /// Reapplies speed at once so the animator picks up the lock change.
    /// </summary>
    public void SetGlobalAnimSpeedFactorLocked(bool locked)
    {
        m_globalAnimSpeedFactorLocked = locked;
        UpdateCurrentSpeed();
    }

    /// <summary>
    /// Linear search for the first buff whose id matches. Returns null if none does.
    /// </summary>
    public EnemyBuff GetEnemyBuff(string id)
    {
        for (var i = 0; i < m_enemyBuffs.Count; ++i)
        {
            if (m_enemyBuffs[i].m_id == id)
            {
                return m_enemyBuffs[i];
            }
        }
        return null;
    }
}
