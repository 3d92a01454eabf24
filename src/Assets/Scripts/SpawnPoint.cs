/*
 * Drives enemy spawning from one grid cell toward the cake: it builds a path per pathing type,
 * draws those paths, and steps through the current night's waves once per game loop. Think spawns
 * one swarm per step, spaces spawns by each wave's spawn delay and waves by its wave delay, and
 * feeds the countdown and count UI. In endless mode the night is m_endlessNight, which
 * GenerateEndlessWaves keeps topped up from weighted blocks using the random state held by
 * GameSystem. Initialize must run before RecalculatePath, and the Populate methods fill wave data
 * before StartSpawn. A dynamic point hands its ground creeps to its parent's path and unregisters
 * itself once spawning ends.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class SpawnPoint : MonoBehaviour
{
    /// <summary>
    /// How many waves beyond the current one GenerateEndlessWaves keeps queued; whole blocks are
    /// added, so the queue can end up longer.
    /// </summary>
    private const int C_FUTURE_WAVES_TO_GEN = 12;

    /// <summary>
    /// Picks this point's entry in SpawnData.spawnPoints and EndlessSpawnData.spawnPoints; a
    /// dynamic point uses entry 0 of SpawnData instead.
    /// </summary>
    public int m_index;

    public PathingLine m_pathingLine;
    public PathingLine m_flyerPathingLine;
    public PathingLine m_grasshopperPathingLine;
    public UILabel m_pathLengthLabel;
    public SpawnPointUI m_spawnPointUI;
    public AudioData m_creepSpawnSound;
    /// <summary>
    /// Endless worm waves use entry 0 as the normal worm and entry 1 as the stronger one, chosen by
    /// worm level and block STR.
    /// </summary>
    public List<SwarmPattern> m_wormPatterns;
    /// <summary>
    /// Optional; one egg hatches on each spawn step.
    /// </summary>
    public QueenAntEggs m_queenEggs;
    public SpriteRenderer m_spriteRenderer;
    /// <summary>
    /// One night per day; StartSpawn indexes it with m_currentDay - 1.
    /// </summary>
    public List<SpawnNight> m_spawnNights = new List<SpawnNight>();
    public bool m_displayPathingVisuals = true;

    public GridCoords m_gridPosition;
    /// <summary>
    /// Holds a list for every PathingType once Initialize has run; RecalculatePath refills the
    /// lists, and a type whose path is not found keeps an empty list.
    /// </summary>
    public Dictionary<PathingType, List<GridCoords>> m_pathWaypoints { get; private set; }
    /// <summary>
    /// Think acts only once the game loop reaches this value; 0 makes the first step happen
    /// straight away.
    /// </summary>
    public int m_nextSpawnLoop { get; private set; }
    /// <summary>
    /// Blocks that survived filtering in PopulateEndlessSpawnData, stored in reverse order of the
    /// source data.
    /// </summary>
    public List<EndlessSpawnBlockData> m_endlessSpawnBlocks { get; private set; }
    public bool m_dynamic { get; private set; }
    /// <summary>
    /// Set only by InitializeDynamic; spawned ground creeps take their path from this spawn point.
    /// </summary>
    public SpawnPoint m_dynamicParentSpawn { get; private set; }

    private bool m_isSpawning;

    /// <summary>
    /// Zero-based index into m_spawnNights, valid only while spawning a scripted night.
    /// </summary>
    private int m_currentDayIndex;
    private int m_currentWaveIndex;
    private int m_spawnCountThisWave;

    /// <summary>
    /// Empty until RecalculatePath, so GetPath returns null for every type before then and after
    /// the cake is gone.
    /// </summary>
    private Dictionary<PathingType, Pathing> m_paths = new Dictionary<PathingType, Pathing>();

    private int m_endlessBaseSTR;
    /// <summary>
    /// STR added per block; each block lowers it by m_endlessSTRPerBlockReduction, never below
    /// m_endlessSTRPerBlockFloor.
    /// </summary>
    private int m_endlessSTRPerBlock;
    private int m_endlessSTRPerBlockFloor;
    private int m_endlessSTRPerBlockReduction;
    private int m_endlessRestStartBlock;
    private int m_endlessRestBlocksPerRest;
    private FixedPoint m_endlessRestDuration = (FixedPoint)0;
    private int m_endlessWormStartBlock;
    private int m_endlessWormBlocksPerWorm;
    private int m_endlessWormBlocksPerWormRand;
    private FixedPoint m_endlessWormWaveDelay;
    private int m_endlessWormLevel;
    private int m_endlessWormSuperWormMinSTR;
    /// <summary>
    /// Budget of the previous block before the worm's strength is taken out, so growth is not
    /// reduced by worms.
    /// </summary>
    private int m_endlessLastBlockSTR;
    private int m_endlessBlocksGenerated;
    private int m_endlessTotalWaves;
    /// <summary>
    /// Ever-growing list of generated waves; CurrentNight returns it for every day in endless mode.
    /// </summary>
    private SpawnNight m_endlessNight = new SpawnNight();
    /// <summary>
    /// Block index at which the next worm wave is inserted; 0 means no worm has been scheduled yet.
    /// </summary>
    private int m_endlessNextWormBlock;
    /// <summary>
    /// Block index picked last, so the next pick can exclude it; -1 means nothing has been picked
    /// and any block qualifies.
    /// </summary>
    private int m_endlessLastBlockUsed = -1;

    /// <summary>
    /// Creates the block list here so it is not null even if PopulateEndlessSpawnData never runs or
    /// returns early.
    /// </summary>
    private void Awake()
    {
        m_endlessSpawnBlocks = new List<EndlessSpawnBlockData>();

        m_dynamic = false;
    }

    /// <summary>
    /// Resets spawn timing and the dynamic flag, places the UI, and creates an empty waypoint list
    /// for every pathing type so later Clear and index calls find each key.
    /// </summary>
    public void Initialize()
    {
        m_nextSpawnLoop = 0;

        m_dynamic = false;

        m_spawnPointUI.SetAnchoredPositionRaw(Level.Get().m_spawnPointUIPosition);

        m_pathWaypoints = new Dictionary<PathingType, List<GridCoords>>();
        foreach (PathingType pathType in System.Enum.GetValues(typeof(PathingType)))
        {
            m_pathWaypoints[pathType] = new List<GridCoords>();
        }

        // This cell is both the start of every path and the cell where creeps appear.
        m_gridPosition = Grid.Get().GetGridCoordsFromWorldPosition(transform.position);
    }

    /// <summary>
    /// Initialize runs first because it clears m_dynamic; setting the flag afterwards keeps it
    /// true.
    /// </summary>
    public void InitializeDynamic(SpawnPoint parentSpawn)
    {
        Initialize();

        m_dynamic = true;

        m_dynamicParentSpawn = parentSpawn;
    }

    public void FrameUpdate()
    {
        if (m_displayPathingVisuals)
        {
            m_pathingLine.FrameUpdate();
            m_flyerPathingLine.FrameUpdate();
            m_grasshopperPathingLine.FrameUpdate();
        }
    }

    /// <summary>
    /// Called once per game loop. When the spawn time is reached it does one step: spawn a group of
    /// the current wave, move on to the next wave once the count is reached, or stop when the night
    /// has no waves left. Between waves, while nothing of the next wave has spawned, it updates the
    /// countdown.
    /// </summary>
    public void Think()
    {
        GameSystem gameSystem = GameSystem.Get();
        UnitSystem unitSystem = UnitSystem.Get();

        if (m_isSpawning)
        {
            int gameLoop = gameSystem.m_gameLoop;
            if (gameLoop >= m_nextSpawnLoop)
            {
                m_spawnPointUI.SetRemainingTime((FixedPoint)0);

                // In endless mode this is m_endlessNight; otherwise the night for the current day,
                // which StartSpawn has range-checked.
                SpawnNight currentNight = CurrentNight();
                if (m_currentWaveIndex < currentNight.m_waves.Count)
                {
                    SpawnWave currentWave = currentNight.m_waves[m_currentWaveIndex];
                    SwarmPattern swarmPattern = unitSystem.SwarmPatternFromId(currentWave.m_swarmPattern);

                    if (m_spawnCountThisWave < currentWave.m_count)
                    {
                        // One step spawns the whole swarm pattern, pairing m_creeps[i] with
                        // m_swarmPoints[i]; each creep is placed in this cell and receives its
                        // swarm point as an offset for its path.
                        for (int i = 0; i < swarmPattern.m_swarmPoints.Count; i++)
                        {
                            EnemyUnit enemy = swarmPattern.m_creeps[i];
                            FVector2 localSpawnPosition = swarmPattern.m_swarmPoints[i].position;
                            EnemyUnit spawnedEnemy = unitSystem.SpawnUnit(enemy, m_gridPosition) as EnemyUnit;
                            if (m_dynamic)
                            {
                                // Ground creeps from a dynamic point switch to dynamicGround and
                                // follow this point's ground waypoints, with the parent spawn
                                // passed as the path owner.
                                if (spawnedEnemy.m_pathingType == PathingType.ground)
                                {
                                    spawnedEnemy.m_pathingType = PathingType.dynamicGround;
                                }
                                spawnedEnemy.SetPath(m_dynamicParentSpawn, localSpawnPosition, m_pathWaypoints[PathingType.ground]);
                            }
                            else
                            {
                                spawnedEnemy.SetPath(this, localSpawnPosition);
                            }
                            // Keeps the spawn preview in step, one creep at a time.
                            UISystem.Get().m_spawnPreviewPanel.DecrementCreepCount(spawnedEnemy);
                        }

                        m_spawnCountThisWave++;
                        // Spawns of the same wave are m_spawnDelayLoops apart.
                        m_nextSpawnLoop = gameLoop + currentWave.m_spawnDelayLoops;

                        if (m_queenEggs)
                        {
                            m_queenEggs.HatchEgg();
                        }

                        if (m_creepSpawnSound)
                        {
                            AudioEngine.Play(m_creepSpawnSound);
                        }

                        // Shows how many spawn steps remain in this wave.
                        m_spawnPointUI.SetCount(currentWave.m_count - m_spawnCountThisWave);
                    }
                    else
                    {
                        // This branch runs one spawn delay after the last spawn, so that delay is
                        // subtracted to time the wave delay from the last spawn. Example: count 3,
                        // spawn delay 10, wave delay 60, first spawn at loop L: spawns at L, L+10
                        // and L+20, this branch runs at L+30, and the next wave starts at
                        // L+30+60-10 = L+80, which is 60 after the last spawn.
                        m_nextSpawnLoop = gameLoop + currentWave.m_waveDelayLoops - currentWave.m_spawnDelayLoops;

                        m_currentWaveIndex++;
                        m_spawnCountThisWave = 0;

                        // Tops up the endless night before the bounds check below, so newly
                        // generated waves count as the next wave.
                        if (gameSystem.m_endlessMode)
                        {
                            GenerateEndlessWaves();
                        }

                        if (m_currentWaveIndex < currentNight.m_waves.Count)
                        {
                            SetNextCreepOnUI(m_currentWaveIndex);
                        }
                        else
                        {
                            // No waves left: the UI is hidden, and once the delay runs out the
                            // next step reaches StopSpawn.
                            m_spawnPointUI.SetVisible(false);
                        }
                    }
                }
                else
                {
                    // Reached once the wave index has passed the end of the night.
                    StopSpawn();
                }
            }
            else if (m_spawnCountThisWave == 0)
            {
                // The countdown shows only before a wave's first spawn; after that the UI shows
                // the remaining count instead.
                m_spawnPointUI.SetRemainingTime(FixedPoint.GameLoopsToTime(m_nextSpawnLoop - gameLoop));
            }
        }
    }

    /// <summary>
    /// Starts the current day's night. A day beyond the configured nights outside endless mode ends
    /// spawning at once, which still reports completion to the Level.
    /// </summary>
    public void StartSpawn()
    {
        GameSystem gameSystem = GameSystem.Get();

        m_currentDayIndex = gameSystem.m_currentDay - 1;
        if (m_currentDayIndex < m_spawnNights.Count || gameSystem.m_endlessMode)
        {
            m_isSpawning = true;
            m_currentWaveIndex = 0;
            m_spawnCountThisWave = 0;
            // Zero lets the next Think spawn immediately.
            m_nextSpawnLoop = 0;

            if (gameSystem.m_endlessMode)
            {
                // The log file is written only when debugging and endless logging are on and the
                // platform is desktop; it is deleted here because GenerateEndlessWaves appends to
                // it.
                bool logToFile = gameSystem.m_debuggingEnabled && gameSystem.m_logEndlessWavesToFile && GameSystem.GetPlatformType() == PlatformType.desktop;
                if (logToFile && File.Exists("EndlessWaveData.txt"))
                {
                    File.Delete("EndlessWaveData.txt");
                }
                // Lets the first generated block be any block, including the one used last time.
                m_endlessLastBlockUsed = -1;
                GenerateEndlessWaves();
            }

            // Shows the first wave on the UI only if the night has any waves.
            if (CurrentNight().m_waves.Count > 0)
            {
                SetNextCreepOnUI(0);
            }
        }
        else
        {
            StopSpawn();
        }
    }

    /// <summary>
    /// Reports completion to the Level; a dynamic point also hides its sprite and unregisters
    /// itself.
    /// </summary>
    public void StopSpawn()
    {
        m_isSpawning = false;

        Level.Get().SpawningComplete();

        if (m_dynamic)
        {
            m_spriteRenderer.enabled = false;

            Level.Get().UnregisterSpawnPoint(this);
        }
    }

    /// <summary>
    /// Shows the wave's swarm and count; the total time is the previous wave's wave delay, which is
    /// the wait before this wave, and 0 for the first wave, which starts at once. currentWave must
    /// index an existing wave.
    /// </summary>
    private void SetNextCreepOnUI(int currentWave)
    {
        SpawnNight currentNight = CurrentNight();

        SwarmPattern swarmPattern = UnitSystem.Get().SwarmPatternFromId(currentNight.m_waves[currentWave].m_swarmPattern);
        m_spawnPointUI.SetSwarmPattern(swarmPattern);
        m_spawnPointUI.SetCount(currentNight.m_waves[currentWave].m_count);
        if (currentWave > 0)
        {
            m_spawnPointUI.SetTotalTime(FixedPoint.GameLoopsToTime(currentNight.m_waves[currentWave - 1].m_waveDelayLoops));
        }
        else
        {
            m_spawnPointUI.SetTotalTime((FixedPoint)0);
        }
        m_spawnPointUI.SetVisible(true);
    }

    /// <summary>
    /// Rebuilds the line for one pathing type from a path's grid cells. A null path, or visuals
    /// turned off, clears that line instead. Ground and flyer paths become one polyline through
    /// cell centres. Grasshopper paths are split into several curves, so each jump is drawn as its
    /// own segment at fly height. dynamicGround has no case, so its line is never touched.
    /// </summary>
    public void UpdatePathVisual(Pathing path, PathingType pathType = PathingType.ground)
    {
        if (path == null || !m_displayPathingVisuals)
        {
            switch (pathType)
            {
                case PathingType.ground:
                    m_pathingLine.SetPoints(new List<Vector3>());
                    break;

                case PathingType.flyer:
                    m_flyerPathingLine.SetPoints(new List<Vector3>());
                    break;

                case PathingType.grasshopper:
                    m_grasshopperPathingLine.SetGrasshopperPoints(new List<List<Vector3>>());
                    break;
            }

            return;
        }

        Grid grid = Grid.Get();
        // Each line's own local z becomes the depth of its points.
        float pathZ = 0.0f;
        switch (pathType)
        {
            case PathingType.ground:
                pathZ = m_pathingLine.transform.localPosition.z;
                break;

            case PathingType.flyer:
                pathZ = m_flyerPathingLine.transform.localPosition.z;
                break;

            case PathingType.grasshopper:
                pathZ = m_grasshopperPathingLine.transform.localPosition.z;
                break;
        }

        // Generate sets of curves for jumping path
        List<List<Vector3>> jumpCurves = new List<List<Vector3>>();

        // Generate points for standard paths
        List<Vector3> curve = new List<Vector3>();
        Vector3 worldPosition;

        // Used to offset fly segment to cover bottom of curve
        Vector2 previousDirection = new Vector2();

        // Keep track of whether the previous iteration was a valid jump segment
        bool usedPreviousJump = false;

        // Grasshopper paths are generated using line segments
        if (pathType == PathingType.grasshopper)
        {
            // A step to a cell more than one Manhattan unit away is a jump. It closes the current
            // ground curve and adds a two-point jump curve at m_grasshopperFlyZ, then starts a new
            // ground curve at the landing cell. Endpoints are shifted by half the line width where
            // the path turns at a jump, so that the pieces meet at the corner.
            for (int coordIndex = 0; coordIndex < path.m_path.Count; coordIndex++)
            {
                // Determine if the line should be drawn as a jump
                if (coordIndex > 0 && GridCoords.ManhattanDistance(path.m_path[coordIndex], path.m_path[coordIndex - 1]) > 1)
                {
                    // Used to determine if it is valid to offset
                    bool previousValid = false;
                    Vector2 previousOffset = new Vector2();
                    // previousOffset spans from two cells back to the landing cell; both
                    // components are non-zero only when the jump turns from the direction of
                    // approach. Example: (0,0), (1,0), jump to (1,2) gives (1,2), which is valid.
                    if (coordIndex > 1)
                    {
                        previousOffset = path.m_path[coordIndex] - path.m_path[coordIndex - 2];
                        if (previousOffset.x != 0.0f && previousOffset.y != 0.0f)
                        {
                            previousValid = true;
                        }
                    }

                    bool nextValid = false;
                    Vector2 nextOffset = new Vector2();
                    // The same test for the step after the landing: a turn right after the jump
                    // makes nextValid true.
                    if (coordIndex < path.m_path.Count - 1)
                    {
                        nextOffset = path.m_path[coordIndex + 1] - path.m_path[coordIndex - 1];
                        if (nextOffset.x != 0.0f && nextOffset.y != 0.0f)
                        {
                            nextValid = true;
                        }
                    }

                    // Extends the ground curve's last point by half the line width along the
                    // approach direction, so the line covers the corner under the jump. In the
                    // example above, the centre of (1,0) moves half a width toward +x.
                    if (previousValid && !usedPreviousJump)
                    {
                        // Offset
                        curve[curve.Count - 1] += (Vector3)previousDirection * m_grasshopperPathingLine.m_lineRenderer.widthMultiplier * 0.5f;
                    }

                    jumpCurves.Add(curve);
                    curve = new List<Vector3>();
                    // The jump starts at the centre of the take-off cell, raised to fly height.
                    worldPosition = grid.WorldPositionForCenterOfGridBox(path.m_path[coordIndex - 1]);
                    worldPosition.z = m_grasshopperPathingLine.m_grasshopperFlyZ;
                    if (previousValid)
                    {
                        // After a turned landing, the start is pulled back against this jump's
                        // direction. Otherwise it moves along previousOffset minus the approach
                        // direction; in the example that is (1,2) - (1,0), normalised to (0,1).
                        if (usedPreviousJump)
                        {
                            worldPosition += (Vector3)(((Vector2)(path.m_path[coordIndex] - path.m_path[coordIndex - 1])).normalized * m_grasshopperPathingLine.m_lineRenderer.widthMultiplier * -0.5f);
                        }
                        else
                        {
                            worldPosition += (Vector3)((previousOffset - previousDirection).normalized * m_grasshopperPathingLine.m_lineRenderer.widthMultiplier * 0.5f);
                        }
                    }

                    curve.Add(worldPosition);
                    worldPosition = grid.WorldPositionForCenterOfGridBox(path.m_path[coordIndex]);
                    worldPosition.z = m_grasshopperPathingLine.m_grasshopperFlyZ;
                    // A turn after the landing pulls the jump's end back half a width against the
                    // jump's direction.
                    if (nextValid)
                    {
                        worldPosition += (Vector3)(((Vector2)(path.m_path[coordIndex] - path.m_path[coordIndex - 1])).normalized * m_grasshopperPathingLine.m_lineRenderer.widthMultiplier * -0.5f);
                    }

                    curve.Add(worldPosition);
                    jumpCurves.Add(curve);
                    curve = new List<Vector3>();
                    // The next ground curve starts at the landing cell, pulled back against the
                    // following step when that step turns.
                    worldPosition = grid.WorldPositionForCenterOfGridBox(path.m_path[coordIndex]);
                    worldPosition.z = pathZ;
                    if (nextValid)
                    {
                        worldPosition += (Vector3)(((Vector2)(path.m_path[coordIndex + 1] - path.m_path[coordIndex])).normalized * m_grasshopperPathingLine.m_lineRenderer.widthMultiplier * -0.5f);
                    }
                    curve.Add(worldPosition);

                    // Records whether this landing was offset, which decides the offsets used at a
                    // following jump.
                    usedPreviousJump = nextValid;
                }
                else
                {
                    // Grab the last direction, if applicable
                    if (coordIndex > 0)
                    {
                        // Last single-cell step direction, used to extend the ground curve at the
                        // next jump.
                        previousDirection = path.m_path[coordIndex] - path.m_path[coordIndex - 1];
                    }

                    worldPosition = grid.WorldPositionForCenterOfGridBox(path.m_path[coordIndex]);
                    worldPosition.z = pathZ;
                    curve.Add(worldPosition);
                    usedPreviousJump = false;
                }
            }
            // The last ground curve is always added, even if it holds only the landing point.
            jumpCurves.Add(curve);
        }
        else
        {
            for (int coordIndex = 0; coordIndex < path.m_path.Count; coordIndex++)
            {
                worldPosition = grid.WorldPositionForCenterOfGridBox(path.m_path[coordIndex]);
                worldPosition.z = pathZ;
                curve.Add(worldPosition);
            }
        }

        // The grasshopper line takes the list of curves; the other two take the single curve.
        switch (pathType)
        {
            case PathingType.ground:
                m_pathingLine.SetPoints(curve);
                break;

            case PathingType.flyer:
                m_flyerPathingLine.SetPoints(curve);
                break;

            case PathingType.grasshopper:
                m_grasshopperPathingLine.SetGrasshopperPoints(jumpCurves);
                break;
        }
    }

    /// <summary>
    /// Redraws a line from the stored path, for example after visuals were cleared.
    /// </summary>
    public void ResetPathVisual(PathingType pathType = PathingType.ground)
    {
        UpdatePathVisual(GetPath(pathType), pathType);
    }

    /// <summary>
    /// Without a cake, every path is dropped and every line hidden; the waypoint lists keep their
    /// old contents.
    /// </summary>
    public void RecalculatePath()
    {
        StructureUnit cake = UnitSystem.Get().m_cakeUnit;

        if (!cake)
        {
            m_paths = new Dictionary<PathingType, Pathing>();
            m_pathingLine.gameObject.SetActive(false);
            m_flyerPathingLine.gameObject.SetActive(false);
            m_grasshopperPathingLine.gameObject.SetActive(false);
            return;
        }

        foreach (PathingType pathType in System.Enum.GetValues(typeof(PathingType)))
        {
            if (pathType != PathingType.dynamicGround)
            {
                // Each type gets its own path from this cell to the cake's footprint, except
                // dynamicGround.
                m_paths[pathType] = new Pathing(m_gridPosition, cake.m_gridPosition, cake.m_footprint, pathType);
            }
        }
        // dynamicGround shares the same Pathing object as ground, so their waypoints are built
        // from one path.
        m_paths[PathingType.dynamicGround] = m_paths[PathingType.ground];

        // Only non-dynamic points draw lines and update the path length label; the label shows the
        // ground path's cell count.
        if (!m_dynamic)
        {
            UpdatePathVisual(GetPath(PathingType.ground), PathingType.ground);
            UpdatePathVisual(GetPath(PathingType.flyer), PathingType.flyer);
            UpdatePathVisual(GetPath(PathingType.grasshopper), PathingType.grasshopper);
            UpdatePathLength(GetPath(PathingType.ground).m_path.Count);
        }

        // Generate path waypoints
        foreach (PathingType pathType in System.Enum.GetValues(typeof(PathingType)))
        {
            m_pathWaypoints[pathType].Clear();
            Pathing path = GetPath(pathType);
            if (path != null && path.m_pathFound)
            {
                // Assigns a new list rather than filling the cleared one, so a reference taken
                // earlier keeps the old, empty list.
                m_pathWaypoints[pathType] = Util.GeneratePathWaypoints(path);
            }
        }
    }

    /// <summary>
    /// Returns exactly numNights nights, made with SpawnNight.Copy, padded with empty nights.
    /// Example: 3 configured nights and numNights 5 give 3 copies and 2 empty nights.
    /// </summary>
    public List<SpawnNight> CopySpawnNights(int numNights)
    {
        List<SpawnNight> spawnNights = new List<SpawnNight>();
        for (int dayCopyIndex = 0; dayCopyIndex < numNights; dayCopyIndex++)
        {
            if (dayCopyIndex < m_spawnNights.Count)
            {
                spawnNights.Add(m_spawnNights[dayCopyIndex].Copy());
            }
            else
            {
                spawnNights.Add(new SpawnNight());
            }
        }

        return spawnNights;
    }

    public void UpdatePathLength(int length)
    {
        m_pathLengthLabel.SetText(length);
    }

    public void SetPathLengthVisible(bool visible)
    {
        m_pathLengthLabel.SetVisible(visible);
    }

    /// <summary>
    /// Returns null when the type has no entry in m_paths.
    /// </summary>
    public Pathing GetPath(PathingType pathType)
    {
        Pathing path = null;
        m_paths.TryGetValue(pathType, out path);
        return path;
    }

    /// <summary>
    /// Linear scan of the path's cells; false when no path exists for the type.
    /// </summary>
    public bool GridCoordIsOnPath(GridCoords coords, PathingType pathType)
    {
        Pathing path = GetPath(pathType);

        if (path == null)
        {
            return false;
        }

        for (int pathCoordIndex = 0; pathCoordIndex < path.m_path.Count; pathCoordIndex++)
        {
            if (coords == path.m_path[pathCoordIndex])
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Sums the unclaimed cake chunks in every cell of the ground path; returns 0, with a log, when
    /// no ground path exists.
    /// </summary>
    public int UnclaimedCakeSlicesOnPath()
    {
        UnitSystem unitSystem = UnitSystem.Get();

        int cakeSlices = 0;
        Pathing path = GetPath(PathingType.ground);
        if (path == null)
        {
            print("No ground path found while checking for unclaimed cake slices");
            return 0;
        }
        for (int pathCoordIndex = 0; pathCoordIndex < path.m_path.Count; pathCoordIndex++)
        {
            cakeSlices += unitSystem.UnclaimedCakeChunksInSameSquareAsPosition(path.m_path[pathCoordIndex]).Count;
        }

        return cakeSlices;
    }

    /// <summary>
    /// Checks only the configured nights, not the endless night, and returns at the first creep
    /// with the given pathing type.
    /// </summary>
    public bool HasPathingType(PathingType pathType)
    {
        for (int nightIndex = 0; nightIndex < m_spawnNights.Count; nightIndex++)
        {
            for (int waveIndex = 0; waveIndex < m_spawnNights[nightIndex].m_waves.Count; waveIndex++)
            {
                SwarmPattern swarmPattern = UnitSystem.Get().SwarmPatternFromId(m_spawnNights[nightIndex].m_waves[waveIndex].m_swarmPattern);
                for (int creepIndex = 0; creepIndex < swarmPattern.m_creeps.Count; creepIndex++)
                {
                    if (swarmPattern.m_creeps[creepIndex].m_pathingType == pathType)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    private SpawnNight CurrentNight()
    {
        if (GameSystem.Get().m_endlessMode)
        {
            return m_endlessNight;
        }

        return m_spawnNights[m_currentDayIndex];
    }

    /// <summary>
    /// Replaces m_spawnNights with copies from the data and renames this GameObject. An index past
    /// the data logs a message and leaves the current nights as they are.
    /// </summary>
    public void PopulateSpawnData(SpawnData spawnData)
    {
        if (m_dynamic)
        {
            // A dynamic point always reads entry 0, whatever m_index is.
            SpawnPointData spawnPointData = spawnData.spawnPoints[0];

            name = spawnPointData.name;

            m_spawnNights = new List<SpawnNight>();
            for (int spawnNightIndex = 0; spawnNightIndex < spawnPointData.spawnNights.Count; spawnNightIndex++)
            {
                m_spawnNights.Add(spawnPointData.spawnNights[spawnNightIndex].Copy());
            }
        }
        else
        {
            if (m_index >= spawnData.spawnPoints.Count)
            {
                print("No spawn data found for index " + m_index);
                return;
            }
            SpawnPointData spawnPointData = spawnData.spawnPoints[m_index];

            name = spawnPointData.name;

            m_spawnNights = new List<SpawnNight>();
            for (int spawnNightIndex = 0; spawnNightIndex < spawnPointData.spawnNights.Count; spawnNightIndex++)
            {
                m_spawnNights.Add(spawnPointData.spawnNights[spawnNightIndex].Copy());
            }
        }
    }

    /// <summary>
    /// Copies the endless tuning values and filters the spawn blocks for the active level. An index
    /// past the data logs a message and changes nothing.
    /// </summary>
    public void PopulateEndlessSpawnData(EndlessSpawnData spawnData)
    {
        if (m_index >= spawnData.spawnPoints.Count)
        {
            print("No endless spawn data found for index " + m_index);
            return;
        }

        EndlessSpawnPointData endlessSpawnPointData = spawnData.spawnPoints[m_index];
        m_endlessBaseSTR = endlessSpawnPointData.baseSTR;
        m_endlessSTRPerBlock = endlessSpawnPointData.STRPerBlock;
        m_endlessSTRPerBlockFloor = endlessSpawnPointData.STRPerBlockFloor;
        m_endlessSTRPerBlockReduction = endlessSpawnPointData.STRPerBlockReduction;
        m_endlessRestStartBlock = endlessSpawnPointData.restStartBlock;
        m_endlessRestBlocksPerRest = endlessSpawnPointData.restBlocksPerRest;
        m_endlessRestDuration = endlessSpawnPointData.restDuration;
        m_endlessWormStartBlock = endlessSpawnPointData.wormStartBlock;
        m_endlessWormBlocksPerWorm = endlessSpawnPointData.wormBlocksPerWorm;
        m_endlessWormBlocksPerWormRand = endlessSpawnPointData.wormBlocksPerWormRand;
        m_endlessWormWaveDelay = endlessSpawnPointData.wormWaveDelay;
        m_endlessWormLevel = endlessSpawnPointData.wormLevel;
        m_endlessWormSuperWormMinSTR = endlessSpawnPointData.wormSuperWormMinSTR;

        m_endlessSpawnBlocks = new List<EndlessSpawnBlockData>();

        List<string> creepTypes = Level.CreepTypesForLevel(GameSystem.Get().m_activeLevelID);
        // Walks blocks from last to first, so m_endlessSpawnBlocks ends up reversed; its entry 0,
        // the fallback in GenerateEndlessWaves, is the last surviving block of the source list.
        for (int blockIndex = endlessSpawnPointData.spawnBlocks.Count - 1; blockIndex >= 0 ; blockIndex--)
        {
            EndlessSpawnBlockData spawnBlock = endlessSpawnPointData.spawnBlocks[blockIndex];
            bool allwavesValid = true;
            for (int waveIndex = 0; waveIndex < spawnBlock.spawnWaves.Count; waveIndex++)
            {
                EndlessSpawnWaveData spawnWave = spawnBlock.spawnWaves[waveIndex];
                // Walks backwards so removals do not skip entries. A swarm is dropped if its id
                // does not resolve or any of its creeps is not a creep type of this level. The
                // removals change the lists inside spawnData itself.
                for (int swarmIndex = spawnWave.includeSwarms.Count - 1; swarmIndex >= 0; swarmIndex--)
                {
                    SwarmPattern swarmPattern = UnitSystem.Get().SwarmPatternFromId(spawnWave.includeSwarms[swarmIndex].id);
                    if (swarmPattern)
                    {
                        for (int creepIndex = 0; creepIndex < swarmPattern.m_creeps.Count; creepIndex++)
                        {
                            if (!creepTypes.Contains(swarmPattern.m_creeps[creepIndex].m_id))
                            {
                                spawnWave.includeSwarms.Remove(spawnWave.includeSwarms[swarmIndex]);
                                break;
                            }
                        }
                    }
                    else
                    {
                        spawnWave.includeSwarms.Remove(spawnWave.includeSwarms[swarmIndex]);
                    }
                }

                // A wave left with no swarms rejects the whole block; the remaining waves of that
                // block are not checked.
                if (spawnWave.includeSwarms.Count == 0)
                {
                    allwavesValid = false;
                    break;
                }
            }

            if (allwavesValid)
            {
                m_endlessSpawnBlocks.Add(spawnBlock);
            }
        }
    }

    /// <summary>
    /// Adds whole blocks to m_endlessNight until at least C_FUTURE_WAVES_TO_GEN waves wait after
    /// the current one. Random state is loaded from GameSystem and saved back at the end, so calls
    /// continue one shared sequence.
    /// </summary>
    private void GenerateEndlessWaves()
    {
        GameSystem gameSystem = GameSystem.Get();

        bool logToFile = gameSystem.m_debuggingEnabled && gameSystem.m_logEndlessWavesToFile && GameSystem.GetPlatformType() == PlatformType.desktop;

        // Example: 12 waves queued with the current index at 0 leaves 11 waiting, so 1 more wave
        // is needed and a full block is added.
        int wavesToGenerate = C_FUTURE_WAVES_TO_GEN - (m_endlessNight.m_waves.Count - (m_currentWaveIndex + 1));
        if (wavesToGenerate <= 0)
        {
            return;
        }

        UnityEngine.Random.state = gameSystem.m_randomState;

        // Schedules the first worm at the start block plus 0 to m_endlessWormBlocksPerWormRand
        // extra blocks; the +1 makes that upper value reachable.
        if (m_endlessWormLevel > 0 && m_endlessNextWormBlock == 0)
        {
            m_endlessNextWormBlock = m_endlessWormStartBlock + UnityEngine.Random.Range(0, m_endlessWormBlocksPerWormRand + 1);
        }

        StreamWriter writer = null;
        if (logToFile)
        {
            // Opened in append mode, so every call adds to the file that StartSpawn cleared.
            writer = new StreamWriter("EndlessWaveData.txt", true);
        }

        while (wavesToGenerate > 0)
        {
            if (logToFile)
            {
                writer.WriteLine("--------------------------------------------------------------------------------------------------");
                writer.WriteLine("Block: " + m_endlessBlocksGenerated);
            }

            // Calculate STR for block
            int totalSTR;
            // Example: base 1000, per block 300, reduction 50, floor 100 gives budgets of 1000,
            // 1300, 1550 and 1750, as the increment falls 300, 250, 200.
            if (m_endlessBlocksGenerated == 0)
            {
                totalSTR = m_endlessBaseSTR;
            }
            else
            {
                totalSTR = m_endlessLastBlockSTR + m_endlessSTRPerBlock;
                m_endlessSTRPerBlock = Mathf.Max(m_endlessSTRPerBlockFloor, m_endlessSTRPerBlock - m_endlessSTRPerBlockReduction);
            }
            m_endlessLastBlockSTR = totalSTR;

            // On the scheduled block, a single-worm wave is queued before the block's own waves.
            if (m_endlessWormLevel > 0 && m_endlessBlocksGenerated == m_endlessNextWormBlock)
            {
                // Add worm
                SwarmPattern wormPattern;
                // The stronger worm needs worm level 2 or more and a budget of at least
                // m_endlessWormSuperWormMinSTR.
                if (m_endlessWormLevel >= 2 && totalSTR >= m_endlessWormSuperWormMinSTR)
                {
                    wormPattern = m_wormPatterns[1];
                }
                else
                {
                    wormPattern = m_wormPatterns[0];
                }

                SpawnWave wormWave = new SpawnWave();
                wormWave.m_swarmPattern = wormPattern.m_id;
                wormWave.m_count = 1;
                wormWave.m_spawnDelayLoops = 0;
                wormWave.m_waveDelayLoops = m_endlessWormWaveDelay.ToGameLoops();
                m_endlessNight.m_waves.Add(wormWave);
                // The next worm comes m_endlessWormBlocksPerWorm blocks later plus a random 0 to
                // m_endlessWormBlocksPerWormRand blocks.
                m_endlessNextWormBlock += m_endlessWormBlocksPerWorm + UnityEngine.Random.Range(0, m_endlessWormBlocksPerWormRand + 1);
                // The worm's strength comes out of this block's budget only.
                totalSTR -= wormPattern.m_creeps[0].StrengthRating();
            }

            if (logToFile)
            {
                writer.WriteLine("totalSTR: " + totalSTR);
            }

            // Create valid blocks list
            int totalWeight = 0;
            List<EndlessSpawnBlockData> validBlocks = new List<EndlessSpawnBlockData>();
            for (int i = 0; i < m_endlessSpawnBlocks.Count; ++i)
            {
                EndlessSpawnBlockData spawnBlock = m_endlessSpawnBlocks[i];
                // A block qualifies when the budget lies in [minSTR, maxSTR], where a maxSTR of 0
                // means no upper bound. The block picked last time is excluded, so no block runs
                // twice in a row.
                if (totalSTR >= spawnBlock.minSTR && (spawnBlock.maxSTR == 0 || totalSTR <= spawnBlock.maxSTR))
                {
                    if (m_endlessLastBlockUsed != spawnBlock.blockIndex || m_endlessLastBlockUsed == -1)
                    {
                        validBlocks.Add(spawnBlock);
                        totalWeight += spawnBlock.weight;
                    }
                }
            }

            // Select block
            EndlessSpawnBlockData block;
            if (validBlocks.Count > 0)
            {
                int weight;
                int selectedBlock = 0;
                // Rolls 1 to totalWeight, then subtracts weights until the roll reaches zero.
                // Example: weights 2, 3, 5: rolls 1–2 pick the first, 3–5 the second, 6–10 the
                // third. If no subtraction reaches zero, as with all weights 0, the first valid
                // block is used.
                weight = UnityEngine.Random.Range(0, totalWeight);
                weight++;
                for (int i = 0; i < validBlocks.Count; i++)
                {
                    weight -= validBlocks[i].weight;
                    if (weight <= 0)
                    {
                        selectedBlock = i;
                        break;
                    }
                }

                block = validBlocks[selectedBlock];
            }
            else
            {
                print("WARNING: No valid spawn blocks when generating spawns");
                // Without a valid block, the first stored block is used anyway.
                block = m_endlessSpawnBlocks[0];
            }
            // Remembered so the next block differs.
            m_endlessLastBlockUsed = block.blockIndex;

            if (logToFile)
            {
                writer.WriteLine("Block index: " + block.blockIndex);
            }

            // Gen waves in block
            if (block.STRcap > 0)
            {
                // A positive STRcap limits this block's budget.
                totalSTR = Mathf.Min(block.STRcap, totalSTR);
            }

            // The sum of the waves' strWeight values; each wave gets its share of this total.
            FixedPoint totalWeights = (FixedPoint)0;
            for (int weightIndex = 0; weightIndex < block.spawnWaves.Count; weightIndex++)
            {
                totalWeights += block.spawnWaves[weightIndex].strWeight;
            }

            int totalBlockTime = 0;
            for (int waveIndex = 0; waveIndex < block.spawnWaves.Count; waveIndex++)
            {
                m_endlessTotalWaves++;
                if (logToFile)
                {
                    writer.WriteLine("***************************");
                    writer.WriteLine("  Wave: " + m_endlessTotalWaves);
                }
                EndlessSpawnWaveData waveData = block.spawnWaves[waveIndex];
                // The share is worked out in whole hundreds and rounded down. Example: budget 1550
                // and weights 1 and 3: 1550/100 = 15, then floor(0.25·15)·100 = 300 and
                // floor(0.75·15)·100 = 1100, which leaves 150 unused.
                int strForWave = (FixedPoint.FloorToInt((waveData.strWeight / totalWeights) * (FixedPoint)(totalSTR / 100))) * 100;

                if (logToFile)
                {
                    writer.WriteLine("  strForWave: " + strForWave);
                }

                List<SwarmPattern> validPatterns = new List<SwarmPattern>();
                for (int i = 0; i < waveData.includeSwarms.Count; ++i)
                {
                    EndlessIncludeSwarmData includeSwarm = waveData.includeSwarms[i];
                    SwarmPattern pattern = UnitSystem.Get().SwarmPatternFromId(includeSwarm.id);
                    // A swarm qualifies if its strength-per-second rating fits in the wave's STR
                    // and that STR lies within the swarm's min and max, where a max of 0 means no
                    // limit.
                    if (pattern.StrengthPerSecondRating() <= (strForWave) && strForWave >= includeSwarm.minSTR && (strForWave <= includeSwarm.maxSTR || includeSwarm.maxSTR == 0))
                    {
                        validPatterns.Add(pattern);
                    }
                }

                if (validPatterns.Count == 0)
                {
                    // With no swarm qualifying, the default swarm pattern is used.
                    validPatterns.Add(UnitSystem.Get().m_defaultSwarmPattern);
                }

                // Each valid pattern is equally likely.
                int selectedPattern = UnityEngine.Random.Range(0, validPatterns.Count);
                SwarmPattern chosenPattern = validPatterns[selectedPattern];

                if (logToFile)
                {
                    writer.WriteLine("  swarm: " + chosenPattern.m_id);
                }

                // Count is the wave STR divided by the pattern's rating, rounded down, but never
                // below 1. Example: 1100 / 250 gives 4.
                int chosenCount = Mathf.Max(strForWave / chosenPattern.StrengthPerSecondRating(), 1);

                if (logToFile)
                {
                    writer.WriteLine("  count: " + chosenCount);
                }

                int spawnDelay = chosenPattern.m_spawnDelay.ToGameLoops();

                if (logToFile)
                {
                    writer.WriteLine("  spawnDelay: " + (string)FixedPoint.GameLoopsToTime(spawnDelay));
                }

                int waveDelay = (waveData.waveDelayBase).ToGameLoops();
                // Adds a random 0 to waveDelayRand - 1 loops, as the integer Range excludes its
                // upper bound.
                waveDelay += UnityEngine.Random.Range(0, waveData.waveDelayRand.ToGameLoops());

                // The last wave of a block also carries the block's end delay and, on rest blocks,
                // the rest duration.
                if (waveIndex == block.spawnWaves.Count - 1)
                {
                    waveDelay += block.endDelayBase.ToGameLoops();
                    waveDelay += UnityEngine.Random.Range(0, block.endDelayRand.ToGameLoops());

                    // A rest falls on blocks restStart, restStart + restBlocksPerRest, and so on.
                    // Example: start 5, every 4 gives blocks 5, 9 and 13.
                    int restInit = m_endlessBlocksGenerated - m_endlessRestStartBlock;
                    if (restInit >= 0 && (restInit % m_endlessRestBlocksPerRest) == 0)
                    {
                        waveDelay += m_endlessRestDuration.ToGameLoops();
                        if (logToFile)
                        {
                            writer.WriteLine("  restDelay: " + (string)m_endlessRestDuration);
                        }
                    }
                    // When the next block opens with a worm, the worm's own wave delay is taken
                    // out of this gap rather than added to it.
                    if (m_endlessWormLevel > 0 && (m_endlessBlocksGenerated + 1) == m_endlessNextWormBlock)
                    {
                        waveDelay -= m_endlessWormWaveDelay.ToGameLoops();
                    }
                }

                if (logToFile)
                {
                    writer.WriteLine("  waveDelay: " + (string)FixedPoint.GameLoopsToTime(waveDelay));
                }

                // waveTime and totalBlockTime only feed the log.
                int waveTime = (chosenCount - 1) * spawnDelay + waveDelay;
                totalBlockTime += waveTime;

                if (logToFile)
                {
                    writer.WriteLine("  total wave time: " + (string)FixedPoint.GameLoopsToTime(waveTime));
                }

                SpawnWave wave = new SpawnWave();
                wave.m_swarmPattern = chosenPattern.m_id;
                wave.m_count = chosenCount;
                wave.m_spawnDelayLoops = spawnDelay;
                wave.m_waveDelayLoops = waveDelay;
                m_endlessNight.m_waves.Add(wave);
                // The count drops per wave, but the while test runs only after the block, so a
                // block is never cut short.
                wavesToGenerate--;
            }

            if (logToFile)
            {
                writer.WriteLine("+++++++++++++++++++");
                writer.WriteLine("  total block time: " + (string)FixedPoint.GameLoopsToTime(totalBlockTime));
            }
            // Blocks are counted across calls; the first-block, worm and rest rules all use this
            // counter.
            m_endlessBlocksGenerated++;
        }
        // Saves the advanced random state for the next caller.
        gameSystem.m_randomState = UnityEngine.Random.state;

        if (logToFile)
        {
            writer.Close();
        }
    }
}
