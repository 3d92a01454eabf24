/*
 * Player is a singleton that runs four player-facing systems: placing structures, targeting
 * abilities, giving worker slots to structures, and keeping the resource pool. FrameUpdate moves
 * both interactive modes forward each frame. PlacementStart and AbilTargetingStart set up state
 * and preview visuals. PlacementUpdate and AbilTargetingUpdate recompute previews from the mouse.
 * PlacementExecute or the AbilConfirm methods commit the result, and PlacementEnd or AbilTargetEnd
 * tear the previews down. Workers fill indexed slots in m_activeWorkers, picked by
 * NextFreeWorkerIndex, and CancelWork reverses what each kind of job granted or spent. Every
 * resource change goes through the set, add or subtract helpers, which refresh the resource and
 * building panels.
 */
using UnityEngine;
using System.Collections.Generic;

public class Player : MonoBehaviour
{
    /// <summary>
    /// Returns the component stored by Awake, so it is null until some Player has woken; if several
    /// Players wake, the last one wins.
    /// </summary>
    public static Player Get() { return m_instance; }
    
    /// <summary>
    /// Instantiated by PlacementStart as the ghost image that follows the mouse; it must carry a
    /// SpriteRenderer, because its renderer is fetched without a check.
    /// </summary>
    public GameObject m_placementImagePrefab;
    /// <summary>
    /// Shared preview prefab for point, line and series-of-explosions targeting; each instance's
    /// SpriteRenderer is read directly.
    /// </summary>
    public GameObject m_targetingSpritePrefab;
    public StructureUnit m_pathingTestUnit;
    /// <summary>
    /// Spawned by SpawnWorkerOnStructure and cast to WorkerUnit there.
    /// </summary>
    public WorkerUnit m_workerPrefab;
    /// <summary>
    /// Played when PlacementExecute is called on an invalid spot, except while the building
    /// button's click-drag flag is set.
    /// </summary>
    public AudioData m_errorSound;
    public AudioData m_errorSoundTowerActivation;

    /// <summary>
    /// Added to the existing worker's position when a second worker spawns on the same structure,
    /// moving it 0.35 units along x.
    /// </summary>
    public static FVector2 C_WORKER_SEPARATION_OFFSET = new FVector2(0.35f, 0.0f);
    /// <summary>
    /// Size of m_activeWorkers; NextFreeWorkerIndex only scans this many slots when the debug
    /// unlimited-resources flag is on, otherwise the level's worker count.
    /// </summary>
    public const int C_MAX_WORKERS = 99;
    /// <summary>
    /// Sentinel for "no slot": returned by NextFreeWorkerIndex when every scanned slot is taken,
    /// and held in m_placementWorkerIndex when a placement needs no worker.
    /// </summary>
    public const int C_INVALID_WORKER_INDEX = -1;

	private static Player m_instance = null;

    // placement stuff
    private SpriteRenderer m_placementImage;
    /// <summary>
    /// Only created for cakes or for path-blocking structures that are not mount placements, so
    /// PlacementUpdate tests it before tinting; it is a child of the ghost image and goes with it
    /// when that is destroyed.
    /// </summary>
    private SpriteRenderer m_placementFootprintImage;
    /// <summary>
    /// Created only when the placed type has a Tower component; rolling-pin placement rewrites its
    /// range every frame from the chosen facing.
    /// </summary>
    private RangeIndicator m_placementRangeIndicator;
    /// <summary>
    /// None means no placement is active; it is copied from the unit type and selects the branch
    /// PlacementUpdate runs.
    /// </summary>
    public PlacementMode m_placementMode { get; private set; }
    private StructureUnit m_placementUnit;
    /// <summary>
    /// Cost captured at start and subtracted in PlacementExecute, so the charge matches what
    /// HasResources checked.
    /// </summary>
    private Resources m_placementUnitCost;
    /// <summary>
    /// Worker slot reserved when placement starts; while placement is active, NextFreeWorkerIndex
    /// returns this value instead of searching.
    /// </summary>
    private int m_placementWorkerIndex = C_INVALID_WORKER_INDEX;
    /// <summary>
    /// Grid and rolling-pin modes only recompute this when the grid cell changes, so it carries
    /// over between frames.
    /// </summary>
    private bool m_placementValid;
    /// <summary>
    /// Cell seen on the previous update, used to detect a change; PlacementEnd nulls it so the next
    /// placement's first update recomputes.
    /// </summary>
    private GridCoords m_lastPlacementCoords;
    private FVector2 m_placementPosition;
    private FVector2 m_placementFacing;
    /// <summary>
    /// These three lists are parallel: entry i of each holds the facing, the range and the mount
    /// for the same rolling-pin candidate, as filled by ValidateRollingPinPlacement.
    /// </summary>
    private List<FVector2> m_placementPotentialFacings = new List<FVector2>();
    private List<FixedPoint> m_placementPotentialRanges = new List<FixedPoint>();
    private List<StructureUnit> m_potentialPlacementMountUnits = new List<StructureUnit>();
    /// <summary>
    /// Mount picked for the current rolling-pin facing; PlacementExecute links the new pin to it.
    /// </summary>
    private StructureUnit m_placementMountUnit;
    
    // targeting stuff
    private AbilCommand m_abilToTarget;
    public TargetTypes m_abilTargetingMode { get; private set; }
    /// <summary>
    /// One preview sprite shared by point and line targeting; AbilTargetEnd destroys it.
    /// </summary>
    private SpriteRenderer m_pointTargetingSpriteImage;
    /// <summary>
    /// One sprite per explosion in a series preview, in order of distance from the caster.
    /// </summary>
    private List<SpriteRenderer> m_seriesOfExplosionsTargetingSpriteImages = new List<SpriteRenderer>();

    // worker stuff
    public WorkerUnit[] m_activeWorkers { get; private set; }

    // resources
    public Resources m_resources { get; private set; }

    // line targeting stuff
    List<EnemyUnit> m_enemiesToHighlightFromAbilityTargeting = new List<EnemyUnit>();

    //-----------
    // Methods
    //-----------

    void Awake()
    {
	    // Sets defaults before any other call; Get returns null until this runs.
	    m_instance = this;
        m_placementMode = PlacementMode.none;
        m_abilTargetingMode = TargetTypes.none;
        // Fixed at 99 slots; a worker's m_workerIndex is its position here.
        m_activeWorkers = new WorkerUnit[C_MAX_WORKERS];
        m_resources = new Resources();
    }

    public void Initialize()
    {
    }

    /// <summary>
    /// Placement updates before ability targeting; each returns at once when its mode is inactive.
    /// </summary>
    public void FrameUpdate()
    {
        PlacementUpdate();
        AbilTargetingUpdate();
    }

    /// <summary>
    /// Cancels any placement and drops the worker slot references without removing the worker units
    /// themselves.
    /// </summary>
    public void ResetSystem()
    {
        PlacementCancel();
        for( int index = 0; index < C_MAX_WORKERS; index++ )
        {
            m_activeWorkers[index] = null;
        }
    }

    // placement methods
    #region
    public void PlacementStart( StructureUnit unitType )
    {
        // A null unit type makes this a no-op, and nothing else changes.
        if( !unitType )
        {
            return;
        }

        // Placement can only begin during the day.
        if( !GameSystem.Get().m_isDay )
        {
            return;
        }

        // check resources
        Resources cost = unitType.m_buildCost;

        // With the debug unlimited-resources flag on, this check always passes.
        if( !HasResources(cost) )
        {
            return;
        }

        // clear any existing placement
        if( m_placementMode != PlacementMode.none )
        {
            // This has to run before NextFreeWorkerIndex below: while a mode is set, that method
            // returns the old reserved index instead of searching.
            PlacementCancel();
        }

        // deselect selected units
        UnitSelection.Get().ForceDeselect();

        // update UI
        UISystem.Get().m_cancelPlacementButton.SetVisible( true );

        // get next worker
        if( cost.workers > 0 )
        {
            // The mode is still none here, so this does a real search; it can return the invalid
            // index, in which case PlacementExecute spawns no worker. Types whose cost has zero
            // workers keep the invalid index that PlacementEnd left.
            m_placementWorkerIndex = NextFreeWorkerIndex();
        }

        // set management placement
        m_placementUnit = unitType;
        m_placementUnitCost = cost;
        // From here on PlacementUpdate handles the new mode; validity starts false, so a click
        // before the first update is rejected.
        m_placementMode = unitType.m_placementMode;
        // Right is the default facing; only rolling-pin mode changes it.
        m_placementFacing = FVector2.right;
        m_placementValid = false;
        m_placementPosition = null;
        // A fresh list per placement, so no earlier candidate mount is kept.
        m_potentialPlacementMountUnits = new List<StructureUnit>();
        m_placementMountUnit = null;

        // set up visuals
        GameObject visualGameObject = Instantiate( m_placementImagePrefab );
        m_placementImage = visualGameObject.GetComponent<SpriteRenderer>();
        // Starts at the mouse; PlacementUpdate flattens z and snaps the position on the next
        // frame.
        m_placementImage.transform.position = Camera.main.ScreenToWorldPoint( Input.mousePosition );
        m_placementImage.transform.localScale = unitType.transform.localScale;
        m_placementImage.sprite = unitType.m_spriteRenderer.sprite;

        // only show footprint for cakes or things that don't use a footstool
        if( unitType.m_cakeComponent || (unitType.m_blocksPathing && m_placementMode != PlacementMode.onTowerMount) )
        {
            // The footprint is parented to the ghost image, so its later tint and destruction
            // follow the image.
            GameObject footprintVisuals = Instantiate( UnitSystem.Get().m_footprintVisualPrefab );
            footprintVisuals.transform.SetParent( m_placementImage.transform, false );

            Vector3 imageScale = m_placementImage.transform.localScale;
            // The child's local scale is divided by the parent's because Unity multiplies them;
            // for example, a 2x2 footprint under an image scaled 0.5 gets local scale 4, which
            // gives a world size of 2.
            Vector3 footprintScale = new Vector3( unitType.m_footprint.x / imageScale.x,
                                                  unitType.m_footprint.y / imageScale.y,
                                                  1.0f );
            footprintVisuals.transform.localScale = footprintScale;

            m_placementFootprintImage = footprintVisuals.transform.GetComponent<SpriteRenderer>();
        }

        Tower tower = unitType.m_towerComponent;
        if( tower )
        {
            m_placementRangeIndicator = tower.CreateRangeIndicator();
            m_placementRangeIndicator.transform.SetParent( m_placementImage.transform, false );
            // Shown radius is tower range plus the unit's inner radius; for a rolling pin
            // PlacementUpdate replaces it with the best range found plus the same radius.
            m_placementRangeIndicator.SetRange( tower.m_range + unitType.InnerRadius() );
        }

        // set up grid visuals
        Grid grid = Grid.Get();
        // Grid and terrain footprint visuals stay on until PlacementEnd hides them.
        grid.SetVisible( true );
        grid.ShowTerrainFootprintVisuals( unitType );
    }

    /// <summary>
    /// No-op when no placement is active. Grid mode may have drawn test paths, so those are reset
    /// before the shared teardown.
    /// </summary>
    public void PlacementCancel()
    {
        if( m_placementMode == PlacementMode.none )
        {
            return;
        }

        if( m_placementMode == PlacementMode.grid )
        {
            Level.Get().ResetPathVisuals();
        }

        PlacementEnd();
    }

    /// <summary>
    /// Expects a ghost image created by PlacementStart; destroying it also removes the footprint
    /// and range indicator parented under it.
    /// </summary>
    public void PlacementEnd()
    {
        Destroy( m_placementImage.gameObject );
        UISystem.Get().m_cancelPlacementButton.SetVisible( false );
        m_placementMode = PlacementMode.none;
        // Releases the reserved slot so NextFreeWorkerIndex searches normally again.
        m_placementWorkerIndex = C_INVALID_WORKER_INDEX;
        m_lastPlacementCoords = null;

        Grid grid = Grid.Get();
        grid.SetVisible( false );
        grid.HideTerrainFootprintVisuals();

        // Sends a named special message to the level script at the end of every placement, whether
        // it succeeded or was cancelled.
        Level.Get().LevelScriptSpecialMessage( "Level06StopFlashingRocks" );
    }

    public void PlacementExecute()
    {
        // An invalid placement leaves placement mode active and the ghost in place, so the player
        // can move and try again.
        if( !m_placementValid )
        {
            if( !UISystem.Get().m_buildingButtonClickDrag )
            {
                AudioEngine.Play( m_errorSound );
            }
            return;
        }

        // subtract resources
        SubtractResources( m_placementUnitCost );
        if (m_placementUnitCost.gold > 0)
        {
            // For example, a gold cost of 25 shows "-25" in red at the placement position.
            TextKicker.Create(UISystem.Get().m_flourTextKicker, "-" + m_placementUnitCost.gold, m_placementPosition, Color.red);
        }

        // spawn management
        StructureUnit newStructure = UnitSystem.Get().SpawnUnit( m_placementUnit, m_placementPosition, true ) as StructureUnit;
        // New structures start under construction; TransitionStructuresWithWorkerAssignedToNight
        // later moves unfinished ones to active.
        newStructure.TransitionToState( StructureStates.underConstruction );

        // if placement used regular workers
        if( m_placementWorkerIndex != C_INVALID_WORKER_INDEX )
        {
            // Uses the slot reserved at start; PlacementEnd only clears that index after this
            // call, which is why it runs last.
            SpawnWorkerOnStructure( newStructure, WorkerJob.build, m_placementWorkerIndex );
        }

        // set rotation
        newStructure.SetFacing(m_placementFacing);

        // update placement mounts
        if (m_placementMode == PlacementMode.rollingPin)
        {
            // Links pin and mount both ways; CancelWork removes the pin from the mount's list if
            // construction is cancelled.
            newStructure.m_structureThisUnitIsAttachedTo = m_placementMountUnit;
            m_placementMountUnit.m_rollingPinsAttachedToThisStructure.Add(newStructure);
        }

        // play placement sound
        AudioEngine.Play( newStructure.m_placementSound );

        // select the structure
        if (GameSystem.GetPlatformType() == PlatformType.pc)
        {
            // Only PC platforms auto-select the new structure.
            UnitSelection.Get().SelectUnit(newStructure);
        }

        // update wave previews
        if (!Level.Get().m_tutorialLevel)
        {
            Level.Get().UpdateWavePreviews();
        }
        
        // Teardown comes last because the steps above still read the placement fields.
        PlacementEnd();
    }

    private void PlacementUpdate()
    {
        // Returns at once outside placement, so the visual fields are only touched while they
        // exist.
        if( m_placementMode == PlacementMode.none )
        {
            return;
        }

        Grid grid = Grid.Get();
        UnitSystem unitSystem = UnitSystem.Get();
        Level level = Level.Get();

        // calculate mouse grid coords
        Vector3 mouseWorldPoint = Camera.main.ScreenToWorldPoint( Input.mousePosition );
        // ScreenToWorldPoint keeps the camera's z, so z is zeroed to keep the ghost on the 2D
        // plane.
        mouseWorldPoint.z = 0.0f;

        GridCoords mouseGridCoords = null;
        if( m_placementUnit )
        {
            // Origin cell for the whole footprint, not just the cell under the mouse; it stays
            // null when no unit type is set.
            mouseGridCoords = grid.CalculateOriginGridCoords( mouseWorldPoint, m_placementUnit.m_footprint );
        }

        // did the grid coords change?
        bool positionChanged = (mouseGridCoords != m_lastPlacementCoords);
        m_lastPlacementCoords = mouseGridCoords;

        switch( m_placementMode )
        {
            // Free placement follows the mouse exactly and is always valid.
            case PlacementMode.free :
            m_placementImage.transform.position = mouseWorldPoint;
            m_placementValid = true;
            m_placementPosition = m_placementImage.transform.position;
            break;

            case PlacementMode.grid :
            // The ghost snaps to the footprint's world position every frame, but validity is only
            // recomputed when the cell changes.
            m_placementPosition = grid.WorldPositionForStructure( mouseGridCoords, m_placementUnit.m_footprint );
            m_placementImage.transform.position = m_placementPosition;

            if( positionChanged )
            {
                if( ValidateGridClearForStructure(mouseGridCoords, m_placementUnit) )
                {
                    m_placementValid = ValidatePathingForStructure( mouseGridCoords, m_placementUnit, false );

                    bool isCakeBeingPlaced = (m_placementUnit.m_cakeComponent != null);
                    // Invalid placements, and every cake placement, draw the path preview from the
                    // candidate position itself.
                    if( !m_placementValid || isCakeBeingPlaced )
                    {
                        grid.ClearGridOccupyingUnit( m_pathingTestUnit, false );
                        level.UpdatePathVisualsWithNewPath( mouseGridCoords, m_placementUnit.m_footprint, isCakeBeingPlaced );
                        if( !m_placementValid )
                        {
                            level.StartSpawnPointPathErrorFlashing();
                        }
                        else
                        {
                            level.StopSpawnPointPathErrorFlashing();
                        }
                    }
                    else if( unitSystem.m_cakeUnit )
                    {
                        level.UpdatePathVisualsWithNewPath( unitSystem.m_cakeUnit.m_gridPosition,
                                                            unitSystem.m_cakeUnit.m_footprint,
                                                            false );
                        grid.ClearGridOccupyingUnit( m_pathingTestUnit, false );
                        level.StopSpawnPointPathErrorFlashing();
                    }
                    else
                    {
                        grid.ClearGridOccupyingUnit( m_pathingTestUnit, false );
                    }
                }
                else
                {
                    // Blocked or out-of-range cells invalidate the placement and clear any path
                    // preview.
                    m_placementValid = false;
                    level.ResetPathVisuals();
                }
            }
            break;

            case PlacementMode.onTowerMount :
            // Mount placement uses the single cell under the mouse, not a footprint origin, and is
            // revalidated every frame.
            GridCoords mouseCoords = grid.GetGridCoordsFromWorldPosition( mouseWorldPoint );
            m_placementValid = ValidateMountedTowerPlacement( mouseCoords );
            if( m_placementValid )
            {
                GridCoords position;
                StructureUnit towerMount = grid.GetTowerMountUnit( mouseCoords );
                if( towerMount )
                {
                    // Snaps to the mount's own grid position; without a mount it snaps to the
                    // terrain object's position.
                    position = towerMount.m_gridPosition;
                }
                else
                {
                    position = grid.GetGridTerrainObject( mouseCoords ).m_gridPosition;
                }
                m_placementPosition = grid.WorldPositionForStructure( position, m_placementUnit.m_footprint );
                m_placementImage.transform.position = m_placementPosition;
            }
            else
            {
                // While invalid, the ghost follows the raw mouse position.
                m_placementImage.transform.position = mouseWorldPoint;
            }
            break;


            case PlacementMode.rollingPin :

            // Candidate facings, ranges and mounts are only rebuilt on a cell change, but the
            // choice among them below runs every frame.
            if( positionChanged )
            {
                m_placementValid = ValidateRollingPinPlacement(mouseGridCoords, out m_placementPotentialFacings,
                                                               out m_placementPotentialRanges,
                                                               out m_potentialPlacementMountUnits );
            }

            // Stays zero when invalid, so the indicator shows only the inner radius.
            FixedPoint bestRange = 0.0f;
            if( m_placementValid )
            {
                // A valid result always has one or two candidates, and two are always
                // perpendicular because opposite mounts are rejected.
                if( m_placementPotentialFacings.Count == 1 )
                {
                    m_placementFacing = m_placementPotentialFacings[0];
                    bestRange = m_placementPotentialRanges[0];
                    m_placementMountUnit = m_potentialPlacementMountUnits[0];
                }
                else
                {
                    // The cardinal direction from cell centre to mouse picks the candidate. For
                    // example, with candidates [right, up], a mouse to the left (the opposite of
                    // right) picks right, and a mouse above picks up.
                    FVector2 mouseAngleFacing = Util.ClosestCardinalDirectionFromAngle( 
                        Util.AngleBetweenPoints( grid.WorldPositionForCenterOfGridBox(mouseGridCoords),
                                                 mouseWorldPoint ) );

                    if( mouseAngleFacing == m_placementPotentialFacings[0] ||
                        mouseAngleFacing == m_placementPotentialFacings[0] * -1 )
                    {
                        m_placementFacing = m_placementPotentialFacings[0];
                        bestRange = m_placementPotentialRanges[0];
                        m_placementMountUnit = m_potentialPlacementMountUnits[0];
                    }
                    else
                    {
                        m_placementFacing = m_placementPotentialFacings[1];
                        bestRange = m_placementPotentialRanges[1];
                        m_placementMountUnit = m_potentialPlacementMountUnits[1];
                    }
                }
            }
            
            // The range indicator is always used in this mode, so rolling-pin types need a Tower
            // component to create one.
            m_placementRangeIndicator.SetRange( bestRange + m_placementUnit.InnerRadius() );
            // Only z rotation is applied, taken from the facing.
            m_placementImage.transform.eulerAngles = new Vector3( 0.0f,
                                                                  0.0f,
                                                                  Util.ConvertFacingToEulerAngles(m_placementFacing).z );
            // The position snaps to the cell even while invalid.
            m_placementPosition = grid.WorldPositionForStructure( mouseGridCoords, m_placementUnit.m_footprint );
            m_placementImage.transform.position = m_placementPosition;
            
            break;
        }
        
        // White means valid and red means invalid; this runs after every mode branch.
        if( m_placementValid )
        {
            m_placementImage.color = Color.white;
        }
        else
        {
            m_placementImage.color = Color.red;
        }

        // The footprint uses UnitSystem's ok and block colours, and only when one was created.
        if( m_placementFootprintImage )
        {
            if( m_placementValid )
            {
                m_placementFootprintImage.color = unitSystem.m_footprintOkColor;
            }
            else
            {
                m_placementFootprintImage.color = unitSystem.m_footprintBlockColor;
            }
        }
    }

    /// <summary>
    /// True only when the origin is valid, the footprint is non-empty and fits inside the grid, and
    /// every covered cell is unoccupied and allows wall construction.
    /// </summary>
    public bool ValidateGridClearForStructure( GridCoords origin, StructureUnit sUnit )
    {
        Grid grid = Grid.Get();

        if( !grid.GridCoordsValid(origin) )
        {
            return false;
        }

        GridCoords farCorner;

        GridCoords footprint = sUnit.m_footprint;
        if( !footprint )
        {
            return false;
        }

        // For example, origin (3,4) with footprint (2,2) gives far corner (4,5); the footprint is
        // rejected when this corner exceeds the grid size on either axis.
        farCorner = origin + footprint + new GridCoords( -1, -1 );
        GridCoords gridSize = grid.m_size;
        if( origin.x < 0 || origin.y < 0 )
        {
            return false;
        }

        if( farCorner.x > gridSize.x || farCorner.y > gridSize.y )
        {
            return false;
        }

        // Visits every covered cell; with the example above these are (3,4), (4,4), (3,5) and
        // (4,5).
        for( int x = 1; x <= footprint.x; x++ )
        {
            for( int y = 1; y <= footprint.y; y++ )
            { 
                // The farCorner variable is reused here to hold the cell being checked.
                farCorner = origin + new GridCoords( x - 1, y - 1 ); 
                if( grid.HasOccupyingUnit(farCorner) )
                {
                    return false;
                }
                else if( !grid.WallConstructionAllowed(farCorner) )
                {
                    return false;
                }
            }
        }

        return true;
    }

    public bool ValidatePathingForStructure( GridCoords origin, StructureUnit sUnit, bool clearTestUnit = true )
    {
        Grid grid = Grid.Get();
        bool pathingValid = false;

        if ( sUnit.m_cakeComponent )
        {
            pathingValid = Level.Get().ValidatePlacementForCakePosition( origin, sUnit.m_footprint );
        }
        else if ( sUnit.m_blocksPathing )
        {
            m_pathingTestUnit.m_gridPosition = origin;
            m_pathingTestUnit.m_footprint = sUnit.m_footprint;
            grid.AddGridOccupyingUnit(m_pathingTestUnit, false);
            pathingValid = Level.Get().ArePathsValid();
            if ( clearTestUnit )
            {
                grid.ClearGridOccupyingUnit(m_pathingTestUnit, false);
            }
        }
        else
        {
            pathingValid = true;
        }

        if( !pathingValid )
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Valid when the cell holds a tower mount with nothing mounted on it. Otherwise it is valid
    /// when the cell's terrain object allows tower construction and has no occupying units at its
    /// own grid position.
    /// </summary>
    public bool ValidateMountedTowerPlacement( GridCoords position )
    {
        Grid grid = Grid.Get();

        StructureUnit mountedUnit = grid.GetTowerMountUnit( position );
        if( mountedUnit && !mountedUnit.m_unitMountedOnThisStructure )
        {
            return true;
        }

        TerrainObject terrainObject = grid.GetGridTerrainObject( position );
        if( terrainObject )
        {
            if( terrainObject.m_towerConstructionAllowed )
            {
                if( grid.GetGridOccupyingUnits(terrainObject.m_gridPosition).Count == 0 )
                {
                    return true;
                }
            }
            return false;
        }

        // invalid placement
        return false;
    }

    // NOTE: facing is the direction towards he mount unit
    public bool ValidateRollingPinPlacement( GridCoords position, out List<FVector2> potentialFacings,
                                             out List<FixedPoint> ranges, out List<StructureUnit> potentialMountUnits )
    {
        // Tests the four neighbouring cells for usable mounts. The local facings list holds
        // directions toward the mounts, while the potentialFacings it returns are their negation,
        // pointing away from the mount. Every out list is replaced with a new one, even on early
        // failure.
        Grid grid = Grid.Get();
        List<FVector2> facings = new List<FVector2>();
        potentialFacings = new List<FVector2>();
        ranges = new List<FixedPoint>();
        List<StructureUnit> mountedUnits = new List<StructureUnit>();
        potentialMountUnits = new List<StructureUnit>();

        // check if placeable space
        if ( !grid.GroundPathingAllowed(position) || grid.HasOccupyingUnit(position) )
        {
            return false;
        }

        // tile at (x-1) should have a mountable unit
        GridCoords mountTestLocation = position + new GridCoords( -1, 0 );
        StructureUnit mountedUnit = grid.GetTowerMountUnit( mountTestLocation );
        // A neighbour only counts when a mount exists there and the unit recorded as mounted on it
        // is not the mount itself.
        if( mountedUnit && mountedUnit.m_unitMountedOnThisStructure != mountedUnit )
        {
            facings.Add(FVector2.left);
            mountedUnits.Add(mountedUnit);
        }

        // tile at (x+1) should have a mountable unit
        mountTestLocation = position + new GridCoords( 1, 0 );
        mountedUnit = grid.GetTowerMountUnit( mountTestLocation );
        if (mountedUnit && mountedUnit.m_unitMountedOnThisStructure != mountedUnit)
        {
            facings.Add(FVector2.right);
            mountedUnits.Add(mountedUnit);
        }

        // tile at (y-1) should have a mountable unit
        mountTestLocation = position + new GridCoords( 0, -1 );
        mountedUnit = grid.GetTowerMountUnit( mountTestLocation );
        if (mountedUnit && mountedUnit.m_unitMountedOnThisStructure != mountedUnit)
        {
            facings.Add(FVector2.down);
            mountedUnits.Add(mountedUnit);
        }

        // tile at (y+1) should have a mountable unit
        mountTestLocation = position + new GridCoords( 0, 1 );
        mountedUnit = grid.GetTowerMountUnit( mountTestLocation );
        if (mountedUnit && mountedUnit.m_unitMountedOnThisStructure != mountedUnit)
        {
            facings.Add(FVector2.up);
            mountedUnits.Add(mountedUnit);
        }

        // found no valid spots, return
        if( facings.Count == 0 )
        {
            return false;
        }

        // one spot, found it!
        else if( facings.Count == 1 )
        {
            // The single candidate faces away from its mount and is valid only when the distance
            // to the last pathable point along that direction is above zero.
            potentialFacings.Add( facings[0] * -1 );
            ranges.Add( Util.DistanceToLastPathablePointAlongLine( position, potentialFacings[0] ) );
            potentialMountUnits.Add( mountedUnits[0] );
            if( ranges[0] > 0.0f )
            {
                return true;
            }
            return false;
        }
        // two options, see if facing at each is legal
        else if( facings.Count == 2 )
        {
            // Opposite directions such as left and right sum to zero, which means mounts on both
            // sides, and that is rejected.
            if( facings[0] + facings[1] == new GridCoords() )
            {
                // trying to sandwich between two mounted units, so invalid
                return false;
            }

            potentialFacings.Add( facings[0] * -1 );
            potentialFacings.Add( facings[1] * -1 );
            ranges.Add( Util.DistanceToLastPathablePointAlongLine( position, potentialFacings[0] ) );
            ranges.Add( Util.DistanceToLastPathablePointAlongLine( position, potentialFacings[1] ) );
            potentialMountUnits.Add( mountedUnits[0] );
            potentialMountUnits.Add( mountedUnits[1] );


            // nix any invalid bits
            for( int index = ranges.Count - 1; index >= 0; index-- )
            {
                if( ranges[index] <= 0.0f )
                {
                    potentialFacings.Remove(potentialFacings[index]);
                    ranges.Remove(ranges[index]);
                    potentialMountUnits.Remove(potentialMountUnits[index]);
                }
            }
            // if still facings left, return true
            if( ranges.Count > 0 )
            {
                return true;
            }
            // didn't find any facings with good ranges, return false
            return false;
        }
        else if( facings.Count == 3 )
        {
            // if no left, then the remaining option is opposite of right
            if( !facings.Contains(FVector2.left) )
            {
                potentialFacings.Add( FVector2.left );
                mountTestLocation = position + new GridCoords( 1, 0 );
                potentialMountUnits.Add( grid.GetTowerMountUnit(mountTestLocation) );
            }
            // if no right, then the remaining option is opposite of left
            else if( !facings.Contains(FVector2.right) )
            {
                potentialFacings.Add( FVector2.right );
                mountTestLocation = position + new GridCoords( -1, 0 );
                potentialMountUnits.Add( grid.GetTowerMountUnit(mountTestLocation) );
            }
            // if no up, then the remaining option is opposite of down
            else if( !facings.Contains(FVector2.up) )
            {
                potentialFacings.Add( FVector2.up );
                mountTestLocation = position + new GridCoords( 0, -1 );
                potentialMountUnits.Add( grid.GetTowerMountUnit(mountTestLocation) );
            }
            // if no down, then the remaining option is opposite of up
            else
            {
                potentialFacings.Add( FVector2.down );
                mountTestLocation = position + new GridCoords( 0, 1 );
                potentialMountUnits.Add( grid.GetTowerMountUnit(mountTestLocation) );
            }

            // Only one candidate is produced here, so it is checked by itself.
            ranges.Add( Util.DistanceToLastPathablePointAlongLine( position, potentialFacings[0] ) );
            if( ranges[0] > 0.0f )
            {
                return true;
            }
            return false;
        }
        // can't pathing surrounded by mounts, that would just be silly,
        // also if count > 4, that's impossible
        else if( facings.Count == 4 )
        {
            // Four mounts leave no open side; counts above four can't occur because only four
            // neighbours are tested.
            return false;
        }

        // can't pathing fall through?
        return false;
    }

    /// <summary>
    /// Needs a free worker slot, otherwise nothing happens. The harvestable's resource value is
    /// credited at once, and CancelWork subtracts it again if the job is cancelled.
    /// </summary>
    public void BreakHarvestable( StructureUnit sUnit )
    {
        int workerIndex = NextFreeWorkerIndex();
        if( workerIndex == C_INVALID_WORKER_INDEX )
        {
            return;
        }

        SpawnWorkerOnStructure( sUnit, WorkerJob.harvest, workerIndex );
        Harvestable harvestable = sUnit.GetComponent<Harvestable>();
        harvestable.TransitionToState( HarvestableStates.workerAssigned );
        sUnit.TransitionToState( StructureStates.workerAssigned );
        AddResources( harvestable.m_resourceValue );

        if (GameSystem.GetPlatformType() == PlatformType.mobile)
        {
            UnitSelection.Get().SelectUnit(null);
        }
    }

    /// <summary>
    /// Needs a free slot. A chop job spends one worker from the resource pool, which CancelWork
    /// gives back.
    /// </summary>
    public void BreakBreakable( StructureUnit sUnit )
    {
        int workerIndex = NextFreeWorkerIndex();
        if( workerIndex == C_INVALID_WORKER_INDEX )
        {
            return;
        }

        SpawnWorkerOnStructure( sUnit, WorkerJob.chop, workerIndex );
        Breakable breakable = sUnit.GetComponent<Breakable>();
        breakable.TransitionToState( BreakableStates.workerAssigned );
        sUnit.TransitionToState( StructureStates.workerAssigned );
        ModifyWorkers( -1 );
        PlayerProgress.SetHasChopped();

        if( GameSystem.GetPlatformType() == PlatformType.mobile )
        {
            UnitSelection.Get().SelectUnit( null );
        }
    }

    #endregion

    // ability targeting methods
    #region
    public void AbilTargetingStart( AbilCommand abil )
    {
        // A null ability is ignored and any current targeting stays active.
        if( !abil )
        {
            return;
        }

        // Ending the previous ability first destroys its preview sprites and clears its highlights
        // before they are replaced.
        if( m_abilToTarget != null )
        {
            AbilTargetEnd();
        }

        m_abilToTarget = abil;
        m_abilTargetingMode = abil.m_targetType;
        UISystem.Get().SetCursor(abil.m_targetingCursor);

        switch ( m_abilTargetingMode )
        {
        // The point preview appears only when the ability has a targeting sprite;
        // AbilTargetingUpdate clamps its position to range each frame.
        case TargetTypes.point :
            // set up visuals
            if( abil.m_targetingSprite )
            {
                GameObject visualGameObject = Instantiate( m_targetingSpritePrefab );
                m_pointTargetingSpriteImage = visualGameObject.GetComponent<SpriteRenderer>();
                m_pointTargetingSpriteImage.transform.position = Camera.main.ScreenToWorldPoint( Input.mousePosition );
                m_pointTargetingSpriteImage.transform.localScale = new Vector3( abil.m_targetingSpriteScale, abil.m_targetingSpriteScale );
                m_pointTargetingSpriteImage.sprite = abil.m_targetingSprite;
            }
            break;

        // All active structures flash until AbilTargetEnd stops them.
        case TargetTypes.structure :
            List<StructureUnit> activeStructures = UnitSystem.Get().m_activeStructureUnits;
            for( int index = 0; index < activeStructures.Count; index++ )
            {
                activeStructures[index].StartFlashing();
            }
            break;

        case TargetTypes.seriesOfExplosions :
            if( abil.m_targetingSprite)
            {
                FixedPoint angle = Util.AngleBetweenPoints( abil.m_caster.GetPosition(), Camera.main.ScreenToWorldPoint(Input.mousePosition) );

                // Sprite i sits at distance step*(i+1) along the caster-to-mouse angle; for
                // example, 3 explosions with a step of 2 give sprites at 2, 4 and 6 units.
                for( int index = 0; index < abil.m_seriesOfExplosionsCount; index++ )
                {
                    GameObject visualGameObject = Instantiate( m_targetingSpritePrefab );
                    SpriteRenderer explosionVisuals = visualGameObject.GetComponent<SpriteRenderer>();
                    explosionVisuals.transform.position = Util.PointOnCircle( abil.m_caster.GetPosition(),
                                                                              angle,
                                                                              abil.m_seriesOfExplosionsDistancePerExplosion * (index+1) );
                    explosionVisuals.transform.localScale = new Vector3( abil.m_targetingSpriteScale, abil.m_targetingSpriteScale );
                    explosionVisuals.sprite = abil.m_targetingSprite;

                    m_seriesOfExplosionsTargetingSpriteImages.Add( explosionVisuals );
                }
            }
            break;

        case TargetTypes.line :
            // set up visuals
            if( abil.m_targetingSprite )
            {
                GameObject visualGameObject = Instantiate( m_targetingSpritePrefab );
                m_pointTargetingSpriteImage = visualGameObject.GetComponent<SpriteRenderer>();
                m_pointTargetingSpriteImage.transform.position = abil.m_caster.GetPosition();
                // X scale is the ability's final range and y scale its line width, so the sprite's
                // size comes from those two values.
                m_pointTargetingSpriteImage.transform.localScale = new Vector3( abil.m_finalRange, abil.m_currentLineTargetingWidth );
                m_pointTargetingSpriteImage.transform.localEulerAngles = new Vector3( 0.0f,
                                                                                      0.0f,
                                                                                      (float)Util.AngleBetweenPoints(abil.m_caster.GetPosition(),
                                                                                                              Camera.main.ScreenToWorldPoint(Input.mousePosition)));
                m_pointTargetingSpriteImage.sprite = abil.m_targetingSprite;
            }
            break;
        }
    }

    private void AbilTargetingUpdate()
    {
        if( !m_abilToTarget )
        {
            return;
        }

        // Structure targeting needs no per-frame work, so it has no case here.
        switch( m_abilTargetingMode )
        {
        case TargetTypes.point :
            // The preview sits on the nearest point within range instead of following the cursor
            // past it.
            FVector2 position = AbilGetRangeClampedPosition( Camera.main.ScreenToWorldPoint( Input.mousePosition ) );
            if( m_pointTargetingSpriteImage )
            {
                m_pointTargetingSpriteImage.transform.position = position;
            }
            break;

        case TargetTypes.seriesOfExplosions :
            FixedPoint angle = Util.AngleBetweenPoints( m_abilToTarget.m_caster.GetPosition(), Camera.main.ScreenToWorldPoint(Input.mousePosition) );
            // Recomputes every explosion position from the current angle, using the same spacing
            // as at start.
            for( int index = 0; index < m_seriesOfExplosionsTargetingSpriteImages.Count; index++ )
            {
                m_seriesOfExplosionsTargetingSpriteImages[index].transform.position = Util.PointOnCircle( m_abilToTarget.m_caster.GetPosition(),
                                                                                                          angle,
                                                                                                          m_abilToTarget.m_seriesOfExplosionsDistancePerExplosion * (index+1) );
            }
            break;

        case TargetTypes.line :
            // This reuses the angle variable declared in the series case's section of the switch.
            angle = Util.AngleBetweenPoints( m_abilToTarget.m_caster.GetPosition(), Camera.main.ScreenToWorldPoint(Input.mousePosition) );

            // spinny spin spin
            if( m_pointTargetingSpriteImage )
            {
                m_pointTargetingSpriteImage.transform.localEulerAngles = new Vector3( 0.0f, 0.0f, (float)angle);
            }

            // check which enemies are currently in the targeting box
            for( int index = 0; index < m_enemiesToHighlightFromAbilityTargeting.Count; index++ )
            {
                m_enemiesToHighlightFromAbilityTargeting[index].ClearTintColor("AbilityTargeting");
            }
            m_enemiesToHighlightFromAbilityTargeting.Clear();

            // Builds a rectangle of length m_finalRange and width m_currentLineTargetingWidth
            // along the aim angle. The top corners are offset half the width either side of the
            // caster, and the bottom corners either side of the far end. Top-left and bottom-right
            // lie on the angle-90 side.
            FixedPoint halfWidth = m_abilToTarget.m_currentLineTargetingWidth / 2.0f;
            FVector2 boxTopCenter = Util.PointOnCircle( m_abilToTarget.m_caster.GetPosition(), angle, m_abilToTarget.m_finalRange );
            FVector2 boxTopLeft = Util.PointOnCircle( m_abilToTarget.m_caster.GetPosition(), angle - 90.0f, halfWidth );
            FVector2 boxTopRight = Util.PointOnCircle( m_abilToTarget.m_caster.GetPosition(), angle + 90.0f, halfWidth );
            FVector2 boxBottomLeft = Util.PointOnCircle( boxTopCenter, angle + 90.0f, halfWidth );
            FVector2 boxBottomRight = Util.PointOnCircle( boxTopCenter, angle - 90.0f, halfWidth );

            List<EnemyUnit> activeUnits = UnitSystem.Get().m_activeEnemyUnits;
            activeUnits = TargetFilters.AreAlive( activeUnits );
            activeUnits = TargetFilters.NotInvulnerable( activeUnits );
            // Only enemies that are alive, not invulnerable and hittable by the projectile's
            // ground and flying flags can be highlighted.
            activeUnits = TargetFilters.CanHit( activeUnits, m_abilToTarget.m_projectileProps.m_hitsGround,
                                                             m_abilToTarget.m_projectileProps.m_hitsFlying );

            // Walks backwards so that removing enemies outside the box does not skip the next one.
            for( int index = activeUnits.Count - 1; index >= 0; index-- )
            {
                if( !Util.CircleIntersectsWithArbitraryBox( activeUnits[index].GetPosition(),
                                                            activeUnits[index].m_circleCollider.m_radius,
                                                            boxTopLeft, boxTopRight, boxBottomLeft, boxBottomRight ) )
                {
                    activeUnits.Remove( activeUnits[index] );
                }
            }

            // Stored so that the next frame or AbilTargetEnd can remove exactly these tints.
            m_enemiesToHighlightFromAbilityTargeting = activeUnits;

            for( int index = 0; index < m_enemiesToHighlightFromAbilityTargeting.Count; index++ )
            {
                // The "AbilityTargeting" tag matches ClearTintColor, so only this tint is removed
                // later.
                m_enemiesToHighlightFromAbilityTargeting[index].SetTintColor( Color.green, "AbilityTargeting" );
            }
            
            break;
        }
    }

    public void AbilConfirmTargetPoint( FVector2 point )
    {
        // The point is clamped to range before the cast starts, just as the preview was.
        m_abilToTarget.SetTargetPointAndStartCast( AbilGetRangeClampedPosition(point) );
        AbilTargetEnd();
    }

    public void AbilConfirmTargetStructure( StructureUnit structure )
    {
        // A null structure is ignored and targeting stays active.
        if( !structure )
        {
            return;
        }

        m_abilToTarget.SetTargetStructureAndStartCast( structure );
        AbilTargetEnd();
    }

    public void AbilTargetCancel()
    {
        // The ability is told to cancel only if one is set; AbilTargetEnd's cleanup runs either
        // way.
        if( m_abilToTarget )
        {
            m_abilToTarget.TargetingCancel();
        }
        AbilTargetEnd();
    }

    /// <summary>
    /// Can be called with no active targeting, as TransitionToDay does; each cleanup step then has
    /// nothing to act on.
    /// </summary>
    public void AbilTargetEnd()
    {
        // Flashing is only stopped when structure targeting started it.
        if( m_abilTargetingMode == TargetTypes.structure )
        {
            List<StructureUnit> activeStructures = UnitSystem.Get().m_activeStructureUnits;
            for( int index = 0; index < activeStructures.Count; index++ )
            {
                activeStructures[index].StopFlashing();
            }
        }
        UISystem.Get().SetCursor(CursorTypes.normal);

        if( m_pointTargetingSpriteImage )
        {
            Destroy( m_pointTargetingSpriteImage.gameObject );
        }

        // The list is cleared after every sprite is destroyed, so a new series starts empty.
        for( int index = m_seriesOfExplosionsTargetingSpriteImages.Count-1; index >= 0; index-- )
        {
            Destroy( m_seriesOfExplosionsTargetingSpriteImages[index].gameObject );
        }
        m_seriesOfExplosionsTargetingSpriteImages.Clear();

        for( int index = 0; index < m_enemiesToHighlightFromAbilityTargeting.Count; index++ )
        {
            m_enemiesToHighlightFromAbilityTargeting[index].ClearTintColor("AbilityTargeting");
        }
        m_enemiesToHighlightFromAbilityTargeting.Clear();
        
        // Nulled last, because the cleanup steps above read the mode.
        m_abilToTarget = null;
        m_abilTargetingMode = TargetTypes.none;
    }

    // right now this just does very rough positioning,
    // could use straight math or A* if needed
    private FVector2 AbilGetRangeClampedPosition( FVector2 targetPosition )
    {
        // With no ability the result is the level's offscreen position.
        if( !m_abilToTarget )
        {
            return Level.Get().GetOffscreenPosition();
        }

        FVector2 casterPosition = m_abilToTarget.m_caster.GetPosition();
        FVector2 clampedPosition = targetPosition;
        // Clamping is skipped when m_range is zero or less; when it runs, it measures against
        // m_finalRange.
        if( m_abilToTarget.m_range > 0.0f )
        {
            FixedPoint distance = FVector2.Distance( targetPosition, casterPosition );
            if( distance > m_abilToTarget.m_finalRange )
            {
                // For example, caster (0,0), target (10,0) and final range 6 give distance 10, so
                // the target moves 4 toward the caster and ends at (6,0).
                clampedPosition = FVector2.MoveTowardsClamped( targetPosition, casterPosition, distance - m_abilToTarget.m_finalRange );
            }
        }

        return clampedPosition;
    }
    #endregion

    // worker methods
    #region
    public int NextFreeWorkerIndex()
    {
        // During placement this returns the slot reserved at start, which may be the invalid
        // index.
        if( m_placementMode != PlacementMode.none )
        {
            return m_placementWorkerIndex;
        }

        int maxWorkers;
        if (GameSystem.Get().m_debugSettings.m_unlimitedResources)
        {
            maxWorkers = C_MAX_WORKERS;
        }
        else
        {
            maxWorkers = Level.Get().m_workerCount;
        }

        // Returns the lowest empty slot; slots above maxWorkers are never given out.
        for (int index = 0; index < maxWorkers; index++)
        {
            if (m_activeWorkers[index] == null)
            {
                return index;
            }
        }

        print("WARNING Invalid worker index");
        // Callers treat this value as "no worker available".
        return C_INVALID_WORKER_INDEX;
    }

    public WorkerUnit SpawnWorkerOnStructure( StructureUnit sUnit, WorkerJob job )
    {
        // Takes whatever NextFreeWorkerIndex returns.
        return SpawnWorkerOnStructure( sUnit, job, NextFreeWorkerIndex() );
    }

    public WorkerUnit SpawnWorkerOnStructure( StructureUnit sUnit, WorkerJob job, int workerIndex )
    {
        FVector2 spawnPosition;
        // Spawns at the structure's worker attach point when it has one, otherwise at the
        // structure's position.
        if( sUnit.m_workerAttachPoint )
        {
            spawnPosition = sUnit.m_workerAttachPoint.transform.position;
        }
        else
        {
            spawnPosition = sUnit.GetPosition();
        }

        // if this unit already has a worker, offset it slightly
        if( sUnit.m_workerAssigned )
        {
            // A second worker is placed relative to the first worker instead of the attach point,
            // offset by C_WORKER_SEPARATION_OFFSET.
            spawnPosition = sUnit.m_workerAssigned.GetPosition() + Player.C_WORKER_SEPARATION_OFFSET; 
        }

        WorkerUnit worker = UnitSystem.Get().SpawnUnit( m_workerPrefab, spawnPosition, true ) as WorkerUnit;
        worker.m_workerIndex = workerIndex;
        // Registers the worker in its slot, and the worker and structure point at each other.
        m_activeWorkers[workerIndex] = worker;
        sUnit.SetAssignedWorker( worker );
        worker.m_structureAssignment = sUnit;
        worker.m_job = job;
        // Pushes the spawn position to the transform so the worker appears there at once.
        UnitSystem.Get().PushUnitPositionToTransformWithInterpolation(worker);

        switch( job )
        {
        case WorkerJob.ability :
            AnimationSystem.TriggerAnim( worker.m_animator, AnimTriggers.peck );
            worker.m_spriteRenderer.flipX = true;
            break;

        case WorkerJob.build :
            // Walls are matched by m_id against UnitSystem's wall unit and use the mallet
            // animation; other builds use the hammer.
            if( sUnit.m_id == UnitSystem.Get().m_wallUnit.m_id )
            {
                AnimationSystem.TriggerAnim( worker.m_animator, AnimTriggers.mallet );
            }
            else
            {
                AnimationSystem.TriggerAnim( worker.m_animator, AnimTriggers.hammer );
            }
            // Builds on tower mounts or rolling pins, like ability and upgrade jobs, flip the
            // worker sprite.
            if( sUnit.m_placementMode == PlacementMode.onTowerMount ||
                sUnit.m_placementMode == PlacementMode.rollingPin )
                {
                    worker.m_spriteRenderer.flipX = true;
                }
            break;

        case WorkerJob.chop :
            AnimationSystem.TriggerAnim( worker.m_animator, AnimTriggers.sickle );
            break;

        case WorkerJob.harvest : 
            AnimationSystem.TriggerAnim( worker.m_animator, AnimTriggers.sickle );
            break;

        case WorkerJob.upgrade :
            AnimationSystem.TriggerAnim( worker.m_animator, AnimTriggers.hammer );
            worker.m_spriteRenderer.flipX = true;
            break;
        }

        return worker;
    }

    public void CancelWork( StructureUnit sUnit )
    {
        UISystem uiSystem = UISystem.Get();
        Level level = Level.Get();
        WorkerUnit worker = sUnit.m_workerAssigned;

        // Cancelling the cake restores the cake button, hides the books and disables ready, then
        // cancels every other worker's job within the level's worker count.
        if( sUnit == UnitSystem.Get().m_cakeUnit )
        {
            uiSystem.m_buildingPanel.SetCakeButtonVisible(true);
            uiSystem.m_buildingPanel.SetBooksVisible(false);
            uiSystem.m_readyDefendButton.ReadyButtonSetEnabled(false);

            for( int workerIndex = 0; workerIndex < level.m_workerCount; workerIndex++ )
            {
                WorkerUnit activeWorker = m_activeWorkers[workerIndex];
                if( activeWorker && activeWorker.m_structureAssignment != sUnit )
                {
                    // This recursion goes one level deep, since the structures reached here are
                    // not the cake.
                    CancelWork( activeWorker.m_structureAssignment );
                }
            }
        }

        Harvestable harvestable = sUnit.GetComponent<Harvestable>();
        Breakable breakable = sUnit.GetComponent<Breakable>();

        // The branch is chosen by component first, then by state, and each branch reverses what
        // starting that job did.
        if( harvestable )
        {
            harvestable.TransitionToState( HarvestableStates.idle );
            sUnit.TransitionToState( StructureStates.active );
            // Takes back the value BreakHarvestable credited.
            SubtractResources( harvestable.m_resourceValue );
            if (GameSystem.GetPlatformType() == PlatformType.mobile)
            {
                UnitSelection.Get().SelectUnit(null);
            }
        }
        else if( breakable )
        {
            breakable.TransitionToState( BreakableStates.idle );
            sUnit.TransitionToState( StructureStates.active );
            // Gives back the worker that BreakBreakable spent.
            ModifyWorkers( 1 );
            if (GameSystem.GetPlatformType() == PlatformType.mobile)
            {
                UnitSelection.Get().SelectUnit(null);
            }
        }
        else if( sUnit.m_state == StructureStates.underDeconstruction )
        {
            sUnit.TransitionToState( StructureStates.active );
            // Removes the structure's total gold investment from gold; for example, an investment
            // of 30 takes 30 gold and shows "-30".
            ModifyGold( sUnit.m_totalGoldInvestment * -1 );
            ModifyWorkers( 1 );
            if( sUnit.m_totalGoldInvestment > 0 )
            {
                TextKicker.Create(UISystem.Get().m_flourTextKicker, "-" + sUnit.m_totalGoldInvestment, sUnit.GetPosition(), Color.red);
            }

            // re-mount units on towers
            if( sUnit.m_placementMode == PlacementMode.onTowerMount )
            {
                // Restores the link from the mount under this structure back to it.
                StructureUnit mountedUnit = Grid.Get().GetTowerMountUnit(sUnit.m_gridPosition);
                if( mountedUnit )
                {
                    mountedUnit.m_unitMountedOnThisStructure = sUnit;
                }
            }

            // re-occupy pathing
            Grid.Get().AddGridOccupyingUnit( sUnit, true );
        }
        else if( sUnit.m_state == StructureStates.upgrading )
        {
            UpgradeData upgradeData = sUnit.m_currentUpgrade;
            // Refunds the current upgrade's cost before removing the upgrade.
            AddResources( upgradeData.m_cost );
            sUnit.RemoveCurrentUpgrade();
        }
        else
        {
            // Remaining case is construction: the full build cost is refunded and the structure
            // removed, with a "+gold" kicker when gold is above zero.
            AddResources( sUnit.m_buildCost );
            if( sUnit.m_buildCost.gold > 0 )
            {
                TextKicker.Create(UISystem.Get().m_flourTextKicker, "+" + sUnit.m_buildCost.gold, sUnit.GetPosition());
            }

            // get rid of attached rolling pins
            if( sUnit.m_placementMode == PlacementMode.rollingPin )
            {
                // Unlinks the pin from its mount, matching the link made in PlacementExecute.
                sUnit.m_structureThisUnitIsAttachedTo.m_rollingPinsAttachedToThisStructure.Remove(sUnit);
            }

            AudioEngine.Play( sUnit.m_placementUndoSound );
            sUnit.Remove(false);
        }

        // The worker is removed last, after the structure has been handled.
        if( worker )
        {
            worker.Remove(false);
        }
    }

    private void TransitionStructuresWithWorkerAssignedToNight()
    {
        // Scans all 99 slots rather than the level count, and settles every structure that still
        // has a worker: harvestables die, breakables finish, deconstructions are removed, and
        // anything else becomes active.
        for( int index = 0; index < C_MAX_WORKERS; index++ )
        {
            WorkerUnit worker = m_activeWorkers[index];
            if( worker )
            {
                StructureUnit sUnit = worker.m_structureAssignment;
                if( sUnit )
                {
                    Harvestable harvestable = sUnit.GetComponent<Harvestable>();
                    Breakable breakable = sUnit.GetComponent<Breakable>();
                    if( harvestable )
                    {
                        harvestable.TransitionToState( HarvestableStates.dead );
                    }
                    else if( breakable )
                    {
                        breakable.TransitionToState( BreakableStates.done );
                    }
                    else if( sUnit.m_state == StructureStates.underDeconstruction )
                    {
                        sUnit.Remove(false);
                    }
                    else
                    {
                        sUnit.TransitionToState( StructureStates.active );
                    }
                }
            }
        }
    }

    private void ResetWorkers()
    {
        // Removes every active worker unit, then resets the worker resource to the level's count.
        List<WorkerUnit> workerList = UnitSystem.Get().m_activeWorkerUnits;
        for( int index = 0; index < workerList.Count; index++ )
        {
            workerList[index].Remove(false);
        }

        SetWorkers( Level.Get().m_workerCount );
    }
    #endregion

    // end of day stuff
    #region
    public void EndOfDayTransition()
    {
        if( m_placementMode != PlacementMode.none )
        {
            PlacementCancel();
        }

        // Workers left unspent at day's end are recorded as unused.
        DataCollection.Get().resourceUsageData.unusedEggs += m_resources.workers;

        // Runs before ResetWorkers because it reads each worker's structure assignment.
        TransitionStructuresWithWorkerAssignedToNight();
        ResetWorkers();
    }

    public void TransitionToDay()
    {
        // Clears any targeting left over from the night before resetting workers.
        AbilTargetEnd();
        ResetWorkers();
    }
    #endregion

    // resource methods
    #region
    public void SetResources( Resources resources )
    {
        m_resources = resources;
        UpdateUIFromResourceChange();
    }

    public void AddResources( Resources resources )
    {
        // Uses the + operator of the Resources type; every mutator below also refreshes the UI.
        m_resources += resources;
        UpdateUIFromResourceChange();
    }

    public void SubtractResources( Resources resources )
    {
        m_resources -= resources;
        UpdateUIFromResourceChange();
    }

    public bool HasResources( Resources resources )
    {
        // The debug unlimited-resources flag makes this and the other Has checks always true.
        if (GameSystem.Get().m_debugSettings.m_unlimitedResources)
        {
            return true;
        }
        // Compares whole bundles through the type's >= operator.
        return m_resources >= resources;
    }

    public bool HasWorkers( int workers )
    {
        if (GameSystem.Get().m_debugSettings.m_unlimitedResources)
        {
            return true;
        }
        return m_resources.workers >= workers;
    }

    public bool HasGold( int gold )
    {
        if (GameSystem.Get().m_debugSettings.m_unlimitedResources)
        {
            return true;
        }
        return m_resources.gold >= gold;
    }

    public bool HasUpgradium( int upgradium )
    {
        if (GameSystem.Get().m_debugSettings.m_unlimitedResources)
        {
            return true;
        }
        return m_resources.upgradium >= upgradium;
    }
    
    // set methods
    public void SetWorkers( int amount )
    {
        m_resources.workers = amount;
        UpdateUIFromResourceChange();
    }

    public void SetGold( int amount )
    {
        m_resources.gold = amount;
        UpdateUIFromResourceChange();
    }

    public void SetUpgradium( int amount )
    {
        m_resources.upgradium = amount;
        UpdateUIFromResourceChange();
    }

    // modify methods
    public void ModifyWorkers( int amount )
    {
        // Adds the delta through SetWorkers without clamping; for example, 3 workers with -1 gives
        // 2, and values can go below zero.
        SetWorkers( m_resources.workers + amount );
    }

    public void ModifyGold( int amount )
    {
        SetGold( m_resources.gold + amount );
    }

    public void ModifyUpgradium( int amount )
    {
        SetUpgradium( m_resources.upgradium + amount );
    }

    /// <summary>
    /// Refreshes the resource display and the building buttons' enabled states, so button
    /// availability follows the current resources.
    /// </summary>
    private void UpdateUIFromResourceChange()
    {
        UISystem.Get().m_resourcesPanel.UpdateResourcesUI();
        UISystem.Get().m_buildingPanel.UpdateButtonEnabledStates();
    }
    #endregion
}
