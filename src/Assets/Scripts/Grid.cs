using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene singleton holding per-cell terrain, occupants and derived pathing flags, all indexed [x,
/// y]. Get() returns null before Awake, and every array stays null until GenerateGrid runs.
/// </summary>
public class Grid : MonoBehaviour
{
    public GameObject m_gridLinePrefab;
    public float m_footprintVizPulseDuration;

    protected static Grid m_instance;
    protected const int C_OUT_OF_BOUNDS_SIZE = 12;

    protected TerrainObject[,] m_gridTerrainObjects;
    protected List<StructureUnit>[,] m_gridOccupyingUnits; // accepts overlap
    protected bool[,] m_groundPathingAllowed;
    protected bool[,] m_flyerPathingAllowed;
    protected bool[,] m_wallConstructionAllowed;

    public GridCoords m_size { get; protected set; }

    protected List<FootprintVisual> m_terrainFootprintVisuals = new List<FootprintVisual>();
    protected List<FootprintVisual> m_outOfBoundsFootprintVisuals = new List<FootprintVisual>();
    protected bool m_footprintVisualsActive;
    protected float m_footprintVisualsCreateTime;

    public static Grid Get()
    {
        return m_instance;
    }

    void Awake()
    {
        m_instance = this;

        // Hidden at start, so Unity's own update messages are not delivered; FrameUpdate is driven
        // from outside.
        SetVisible(false);
    }

    
    /*
     * update the color of any active terrain footprint visuals based on their pulse
    */
    public void FrameUpdate()
    {
        float timeActive = Time.time - m_footprintVisualsCreateTime;
        // One pulse lasts twice the duration: the first half rises, the second falls. With
        // duration 1, 2.5 s gives 0.5 rising and 1.25 s gives 0.25 falling. Duration must be above
        // zero.
        float timeThisCycle = timeActive % (m_footprintVizPulseDuration * 2f);
        bool increasing = timeThisCycle < m_footprintVizPulseDuration;
        float colorPct = (timeThisCycle % m_footprintVizPulseDuration) / m_footprintVizPulseDuration;

        if (m_footprintVisualsActive) {
            for (int i = 0; i < m_terrainFootprintVisuals.Count; i++)
            {
                // Only terrain visuals shown by ShowTerrainFootprintVisuals pulse; all four
                // out-of-bounds strips are updated.
                if (m_terrainFootprintVisuals[i].gameObject.activeInHierarchy)
                {
                    m_terrainFootprintVisuals[i].UpdateColor(colorPct, increasing);
                }
            }

            for (int i = 0; i < m_outOfBoundsFootprintVisuals.Count; i++)
            {
                m_outOfBoundsFootprintVisuals[i].UpdateColor(colorPct, increasing);
            }
        }
    }


    public void SetVisible(bool visible)
    {
        gameObject.SetActive(visible);
    }



    public GridCoords GetGridCoordsFromWorldPosition(FVector2 worldPos)
    {
        // round down
        return new GridCoords(FixedPoint.FloorToInt(worldPos.x), FixedPoint.FloorToInt(worldPos.y));
    }

    public GridCoords GetGridCoordsFromScreenPosition(Vector3 screenPos)
    {
        return GetGridCoordsFromWorldPosition((FVector2)Camera.main.ScreenToWorldPoint(screenPos));
    }

    public GridCoords CalculateOriginGridCoords(FVector2 pos, GridCoords footprint)
    {
        // returns the grid coords corresponding to the origin (lower-left-most corner) given
        // the position of the center of a specified footprint

        GridCoords origin = new GridCoords();

        // if footprint odd the origin is basically the fixedpoint rounded down ez
        // if footprint even the origin is coords.x - footprint.x / 2 but as long as we dont use floortoint or inttofixedpoint anywhere i think its fine
        int x;
        // Odd footprint: the cell holding pos is the centre cell. Example: x 5.7 with width 3
        // gives 5 - 1 = 4, covering 4..6.
        if (footprint.x % 2 != 0)
        {
            x = FixedPoint.FloorToInt(pos.x);
            origin.x = x - Mathf.FloorToInt((float)footprint.x / 2.0f);
        } else {
            // for even footprint: round position x towards center revealing x - footprint.x / 2
            if (pos.x < 0) {
                if (FixedPoint.Abs(pos.x % 1) < 0.5f) {
                    x = FixedPoint.CeilToInt(pos.x);
                } else {
                    x = FixedPoint.FloorToInt(pos.x);
                }
            } else {
                if ((pos.x % 1) < 0.5f) {
                    x = FixedPoint.FloorToInt(pos.x);
                } else {
                    x = FixedPoint.CeilToInt(pos.x);   
                }
            }
            origin.x = x - footprint.x / 2;
        }

        int y;
        if (footprint.y % 2 != 0)
        {
            y = FixedPoint.FloorToInt(pos.y);
            origin.y = y - Mathf.FloorToInt((float)footprint.y / 2.0f);
        }
        else
        {
            if (pos.y < 0) {
                if (FixedPoint.Abs(pos.y % 1) < 0.5f) {
                    y = FixedPoint.CeilToInt(pos.y);
                } else {
                    y = FixedPoint.FloorToInt(pos.y);
                }
            } else {
                if ((pos.y % 1) < 0.5f) {
                    y = FixedPoint.FloorToInt(pos.y);
                } else {
                    y = FixedPoint.CeilToInt(pos.y);   
                }
            }
            origin.y = y - footprint.y / 2;
        }

        return origin;
    }

    public FVector2 WorldPositionForCenterOfGridBox(GridCoords coords)
    {
        // Coords that convert to false get Level's offscreen position instead of a cell centre.
        if (coords ){
            return new FVector2(coords.x + 0.5f, coords.y + 0.5f); // add 0.5 to get box center
        }

        // return a position offscreen
        return Level.Get().GetOffscreenPosition();
    }

    public FVector2 WorldPositionForStructure(GridCoords origin, GridCoords footprint)
    {
        // position is actually only special when footprint is even (e.g. 2x2)
        // in the case of an odd number (e.g. 3x3 and 5x5) lets just use the 
        // center of the box at origin + footprint.x / 2
        FVector2 pos = new FVector2();

        // Inverse of CalculateOriginGridCoords. Width 3 at origin 4 gives 5.5, the centre of cell
        // 5; width 2 at origin 4 gives 5.0, the line between cells 4 and 5.
        pos.x = origin.x + Mathf.FloorToInt((float)footprint.x / 2.0f);
        // if odd use the box center
        if (footprint.x % 2 != 0) {
            pos.x += 0.5f;
        }

        pos.y = origin.y + Mathf.FloorToInt((float)footprint.y / 2.0f);
        // if odd use the box center
        if (footprint.y % 2 != 0) {
            pos.y += 0.5f;
        }

        return pos;
    }

    public bool GridCoordsValid(GridCoords coords)
    {
        // Valid cells are 0 <= x < m_size.x and 0 <= y < m_size.y.
        if (!coords || coords.x < 0 || coords.y < 0 || coords.x >= m_size.x || coords.y >= m_size.y)
        {
            return false;
        }
        return true;
    }



    /*
     * Logic
    */
    // Call this any time a modification is made to the terrain, or structures are placed
    // or removed, etc.
    void UpdateGridFlags(GridCoords coords)
    {
        // step 1: calculate ground flags
        TerrainObject tObj = GetGridTerrainObject(coords);
        // coords must be valid: the arrays are indexed directly, and the occupant lists only exist
        // after GenerateGrid.
        List<StructureUnit> occupyingUnits = m_gridOccupyingUnits[coords.x, coords.y];

        bool originalGround, originalFlyer, originalWall;

        if (tObj){
            // set to whatever the terrain's flag is
            originalGround = tObj.m_groundPathingAllowed;
        } else {
            // if there is no object we let pathing be allowed
            originalGround = true;
        }

        // if the terrain said pathing was allowed, but we have units
        //   and one of those units blocks pathing, set to false
        bool passesUnitCheck = true;
        for (int i = 0; i < occupyingUnits.Count; i++) {
            if (occupyingUnits[i].m_blocksPathing) {
                passesUnitCheck = false;
                break;
            }
        }

        m_groundPathingAllowed[coords.x, coords.y] = originalGround && passesUnitCheck;

        // step 2: calculate flyer flags
        if (tObj){
            // set to whatever the terrain's flag is
            originalFlyer = tObj.m_flyerPathingAllowed;
        } else {
            originalFlyer = true;
        }

        // we just flat out ignore the unit pathing flag
        passesUnitCheck = true;

        m_flyerPathingAllowed[coords.x, coords.y] = originalFlyer && passesUnitCheck;

        // step 3: calculate wall construction flag
        if (tObj){
            originalWall = tObj.m_wallConstructionAllowed;
        } else {
            originalWall = true;
        }

        // if a unit has a grid placement mode or blocks pathing
        //   assume that a wall cannot be placed there
        passesUnitCheck = true;
        for (int i = 0; i < occupyingUnits.Count; i++) {
            // Wall placement is also refused under any grid-placed unit, even one that leaves the
            // cell pathable.
            if (occupyingUnits[i].m_blocksPathing || occupyingUnits[i].m_placementMode == PlacementMode.grid) {
                passesUnitCheck = false;
                break;
            }
        }

        m_wallConstructionAllowed[coords.x, coords.y] = originalWall && passesUnitCheck;
    }

    public bool GroundPathingAllowed(GridCoords coords)
    {
        if (!GridCoordsValid(coords)) {
            return false;
        }
        return m_groundPathingAllowed[coords.x, coords.y];
    }

    public bool GroundPathingAllowedFast(GridCoords coords)
    {
        // No bounds check; out-of-range coords throw IndexOutOfRangeException. Only for coords
        // already known valid.
        return m_groundPathingAllowed[coords.x, coords.y];
    }

    public bool FlyerPathingAllowed(GridCoords coords)
    {
        if (!GridCoordsValid(coords)) {
            return false;
        }
        return m_flyerPathingAllowed[coords.x, coords.y];
    }

    public bool FlyerPathingAllowedFast(GridCoords coords)
    {
        return m_flyerPathingAllowed[coords.x, coords.y];
    }

    public bool WallConstructionAllowed(GridCoords coords)
    {
        if (!GridCoordsValid(coords)) {
            return false;
        }
        return m_wallConstructionAllowed[coords.x, coords.y];
    }

    
    public void SetGridTerrainObject(TerrainObject terrainObj)
    {
        GridCoords origin = terrainObj.m_gridPosition;
        GridCoords footprint = terrainObj.m_footprint;

        // make sure origin position is a valid grid space
        if (!GridCoordsValid(origin)) {
            // An object whose origin is off-grid is skipped entirely, even the parts that would be
            // in bounds. Paths are not recalculated here.
            return;
        }
        
        for (int s = 1; s <= footprint.x; s++) { // s acts as 1-based x
            for (int v = 1; v <= footprint.y; v++) { // v acts as 1-based y
                // find our current space w.r.t. origin and make sure it is valid
                GridCoords curr = origin + new GridCoords(s - 1, v - 1);
                if (!GridCoordsValid(curr)) {
                    continue;
                }

                // Overwrites any terrain object already in the cell.
                m_gridTerrainObjects[curr.x, curr.y] = terrainObj;
                UpdateGridFlags(curr);
            }
        }
    }

    public void AddGridOccupyingUnit(StructureUnit unit, bool recalculatePaths = true)
    {
        // The origin is not validated; in-bounds cells of a partly off-grid footprint are still
        // registered. Adding the same unit twice lists it twice.
        GridCoords origin = unit.m_gridPosition;
        GridCoords footprint = unit.m_footprint;
        
        for (int s = 1; s <= footprint.x; s++) { // s acts as 1-based x
            for (int v = 1; v <= footprint.y; v++) { // v acts as 1-based y
                // find our current space w.r.t. origin and make sure it is valid
                GridCoords curr = origin + new GridCoords(s - 1, v - 1);
                if (!GridCoordsValid(curr)) {
                    continue;
                }

                m_gridOccupyingUnits[curr.x, curr.y].Add(unit);
                UpdateGridFlags(curr);
            }
        }
        
        // Pass false when placing many units, then call Level.RecalculatePaths once.
        if (recalculatePaths) {
            Level.Get().RecalculatePaths();
        }
    }

    public void ClearGridOccupyingUnit(StructureUnit unit, bool recalculatePaths = true)
    {
        // Scans the whole grid rather than the footprint, so a unit is found wherever it was
        // registered. Remove drops one occurrence per cell.
        for (int ox = 0; ox < m_size.x; ox++) {
            for (int oy = 0; oy < m_size.y; oy++) {
                if (m_gridOccupyingUnits[ox, oy].Contains(unit))
                {
                    m_gridOccupyingUnits[ox, oy].Remove(unit);
                    UpdateGridFlags(new GridCoords(ox, oy));
                }
            }
        }

        if (recalculatePaths) {
            Level.Get().RecalculatePaths();
        }
    }

    public TerrainObject GetGridTerrainObject(GridCoords coords)
    {
        // return null if not valid grid space
        if (!GridCoordsValid(coords)) {
            return null;
        }
        return m_gridTerrainObjects[coords.x, coords.y];
    }

    public StructureUnit GetTopmostOccupyingUnit(GridCoords coords)
    {
        // returns valid unit if only 1 unit
        // returns null if no unit
        // returns the "highest" unit if more than 1 occupant at given coords
        //   "highest": when using isometric graph units, highest means the unit's z position is lowest
        //              e.g. +1.0 is higher than 0.0 which is higher than -1.0
        if (!GridCoordsValid(coords)) {
            return null;
        }

        float zPosLowest = Mathf.Infinity;
        StructureUnit retVal = null;

        for (int i = 0; i < m_gridOccupyingUnits[coords.x, coords.y].Count; i++) {
            StructureUnit curr = m_gridOccupyingUnits[coords.x, coords.y][i];
            // Strict comparison: on equal z the earlier-listed unit wins.
            if (curr.transform.position.z < zPosLowest) {
                zPosLowest = curr.transform.position.z;
                retVal = curr;
            }
        }

        return retVal;
    }

    public StructureUnit GetTowerMountUnit(GridCoords coords)
    {
        if (!GridCoordsValid(coords)) {
            return null;
        }

        // searches for presence of a tower mount, if multiple overlap will return the first
        for (int i = 0; i < m_gridOccupyingUnits[coords.x, coords.y].Count; i++) {
            StructureUnit curr = m_gridOccupyingUnits[coords.x, coords.y][i];
            if (curr.m_towerMount) {
                return curr;
            }
        }

        return null;
    }

    public List<StructureUnit> GetGridOccupyingUnits(GridCoords coords)
    {
        // acts like a null pattern
        if (!GridCoordsValid(coords)) {
            return null;
        }

        // The live per-cell list; changing it bypasses UpdateGridFlags.
        return m_gridOccupyingUnits[coords.x, coords.y];
    }

    public bool HasOccupyingUnit(GridCoords coords)
    {
        if (!GridCoordsValid(coords)) {
            return false;
        }

        return m_gridOccupyingUnits[coords.x, coords.y].Count > 0;
    }


    /*
     * Misc
    */
    public void GenerateGrid(GridCoords size)
    {
        // UnitSystem must already exist for the footprint prefab and colours below.
        UnitSystem uSys = UnitSystem.Get();

        // update the size member var
        m_size = size;

        // delete prior grid lines
        foreach (Transform child in transform)
        {
            // Destroy is deferred to the end of the frame. The footprint visuals are also children
            // of this transform and are destroyed a second time below, which Unity ignores.
            GameObject.Destroy(child.gameObject);
        }

        // delete prior footprint visuals if any remain
        for (int i = 0; i < m_terrainFootprintVisuals.Count; i++)
        {
            GameObject.Destroy(m_terrainFootprintVisuals[i].gameObject);
        }
        m_terrainFootprintVisuals.Clear();
        for (int i = 0; i < m_outOfBoundsFootprintVisuals.Count; i++)
        {
            GameObject.Destroy(m_outOfBoundsFootprintVisuals[i].gameObject);
        }
        m_outOfBoundsFootprintVisuals.Clear();

        
        /*
        * allocate memory for lists and grid occupancy data
        */
        m_gridTerrainObjects = new TerrainObject[m_size.x, m_size.y];
        m_gridOccupyingUnits = new List<StructureUnit>[m_size.x, m_size.y];

        m_groundPathingAllowed = new bool[m_size.x, m_size.y];
        m_flyerPathingAllowed = new bool[m_size.x, m_size.y];
        m_wallConstructionAllowed = new bool[m_size.x, m_size.y];



        /* 
        * create lines for the grid visuals
        */
        // create vertical lines: m_size.x+1 lines have x increasing from 0.0 to m_size.x
        float layer = GameConstants.C_GRID_LAYER;

        GameObject newLine;
        LineRenderer lineRend;
        for (int x = 0; x <= m_size.x; x++) {
            newLine = Instantiate(m_gridLinePrefab);
            newLine.transform.SetParent(transform, false);
            newLine.transform.position = new Vector3(x, 0.0f, layer);

            lineRend = newLine.GetComponent<LineRenderer>();
            lineRend.sortingLayerName = "Grid";
            lineRend.positionCount = 2;
            lineRend.SetPosition(0, new Vector3(x, 0.0f, layer));
            lineRend.SetPosition(1, new Vector3(x, m_size.y, layer));
        }
        // create horizontal lines: m_size.y+1 lines have y increasing from 0.0 to m_size.y
        for (int y = 0; y <= m_size.y; y++) {
            newLine = Instantiate(m_gridLinePrefab);
            newLine.transform.SetParent(transform, false);
            newLine.transform.position = new Vector3(0.0f, y, layer);

            lineRend = newLine.GetComponent<LineRenderer>();
            lineRend.sortingLayerName = "Grid";
            lineRend.positionCount = 2;
            lineRend.SetPosition(0, new Vector3(0, y, layer));
            lineRend.SetPosition(1, new Vector3(m_size.x, y, layer));
        }



        /*
        * fill all spaces
        */
        for (int s = 0; s < m_size.x; s++) {
            for (int v = 0; v < m_size.y; v++) {
                
                m_gridTerrainObjects[s, v] = null;
                m_gridOccupyingUnits[s, v] = new List<StructureUnit>();

                m_groundPathingAllowed[s, v] = true;
                m_flyerPathingAllowed[s, v] = true;
                m_wallConstructionAllowed[s, v] = true;

                
            }
        }

        GameObject newFP;
        FootprintVisual fp;
        for (int s = 0; s < m_size.x; s++) {
            for (int v = 0; v < m_size.y; v++) {
                GridCoords currCoords = new GridCoords(s, v);

                newFP = Instantiate(uSys.m_footprintVisualPrefab);
                newFP.transform.SetParent(transform, false);
                newFP.SetActive(false);

                fp = newFP.GetComponent<FootprintVisual>();
                fp.SetPosition(currCoords);

                m_terrainFootprintVisuals.Add(fp);
            }
        }

        // Four strips border the grid. Left and right span its height; top and bottom span its
        // width plus both side strips, covering the corners. For a 20x10 grid, the left strip is
        // 12x10 centred at (-6, 5), covering x -12..0.
        newFP = Instantiate(uSys.m_footprintVisualPrefab);
        newFP.transform.SetParent(transform, false);
        newFP.transform.localScale = new Vector3(C_OUT_OF_BOUNDS_SIZE, m_size.y, 1.0f);
        newFP.transform.position = new Vector3(-(C_OUT_OF_BOUNDS_SIZE / 2.0f), m_size.y/2.0f, 0.0f);
        fp = newFP.GetComponent<FootprintVisual>();
        fp.SetColor(uSys.m_footprintBlockColor);

        m_outOfBoundsFootprintVisuals.Add(fp);
        newFP.SetActive(false);

        newFP = Instantiate(uSys.m_footprintVisualPrefab);
        newFP.transform.SetParent(transform, false);
        newFP.transform.localScale = new Vector3(C_OUT_OF_BOUNDS_SIZE, m_size.y, 1.0f);
        newFP.transform.position = new Vector3(m_size.x + (C_OUT_OF_BOUNDS_SIZE/2.0f), m_size.y/2.0f, 0.0f);
        fp = newFP.GetComponent<FootprintVisual>();
        fp.SetColor(uSys.m_footprintBlockColor);

        m_outOfBoundsFootprintVisuals.Add(fp);
        newFP.SetActive(false);

        newFP = Instantiate(uSys.m_footprintVisualPrefab);
        newFP.transform.SetParent(transform, false);
        newFP.transform.localScale = new Vector3(C_OUT_OF_BOUNDS_SIZE*2.0f + m_size.x, C_OUT_OF_BOUNDS_SIZE, 1.0f);
        newFP.transform.position = new Vector3(m_size.x/2.0f, m_size.y + C_OUT_OF_BOUNDS_SIZE/2.0f, 0.0f);
        fp = newFP.GetComponent<FootprintVisual>();
        fp.SetColor(uSys.m_footprintBlockColor);

        m_outOfBoundsFootprintVisuals.Add(fp);
        newFP.SetActive(false);

        newFP = Instantiate(uSys.m_footprintVisualPrefab);
        newFP.transform.SetParent(transform, false);
        newFP.transform.localScale = new Vector3(C_OUT_OF_BOUNDS_SIZE*2.0f + m_size.x, C_OUT_OF_BOUNDS_SIZE, 1.0f);
        newFP.transform.position = new Vector3(m_size.x/2.0f, -(C_OUT_OF_BOUNDS_SIZE/2.0f), 0.0f);
        fp = newFP.GetComponent<FootprintVisual>();
        fp.SetColor(uSys.m_footprintBlockColor);

        m_outOfBoundsFootprintVisuals.Add(fp);
        newFP.SetActive(false);




        // save create time for pulsing visuals
        m_footprintVisualsCreateTime = Time.time;
    }

    public void ShowTerrainFootprintVisuals(StructureUnit placementUnit)
    {
        // With no unit being placed, nothing is shown and the active flag stays as it was.
        if (!placementUnit) {
            return;
        }

        UnitSystem uSys = UnitSystem.Get();

        for (int i = 0; i < m_terrainFootprintVisuals.Count; i++) {
            GridCoords curr = m_terrainFootprintVisuals[i].m_gridPosition;

            Color oColor = uSys.m_footprintBlockColor;

            switch(placementUnit.m_placementMode) {
                // determine the background color for the visual this cycle
                case PlacementMode.grid :
                if (m_wallConstructionAllowed[curr.x, curr.y]) {
                    // Cells allowing walls are skipped, leaving their visual's colour and active
                    // state as they were.
                    continue;
                }
                break;
                case PlacementMode.onTowerMount :
                StructureUnit unitAtLoc = GetTowerMountUnit(curr);

                // OK when the cell has a tower mount with nothing on it, or tower-buildable
                // terrain with no occupant at all.
                if ((unitAtLoc && !unitAtLoc.m_unitMountedOnThisStructure) ||
                    (m_gridTerrainObjects[curr.x, curr.y] && m_gridTerrainObjects[curr.x, curr.y].m_towerConstructionAllowed && !HasOccupyingUnit(curr))
                ){
                    oColor = uSys.m_footprintOkColor;
                }
                break;
                case PlacementMode.rollingPin :
                List<FVector2> positions;
                List<FixedPoint> times;
                List<StructureUnit> walls;
                // Only the bool result is used; the out lists are discarded.
                if (Player.Get().ValidateRollingPinPlacement(curr, out positions, out times, out walls)) {
                    oColor = uSys.m_footprintOkColor;
                }
                break;
            }

            // set the visual color
            m_terrainFootprintVisuals[i].SetColor(oColor);
            m_terrainFootprintVisuals[i].gameObject.SetActive(true);
        }

        for (int i = 0; i < m_outOfBoundsFootprintVisuals.Count; i++)
        {
            m_outOfBoundsFootprintVisuals[i].gameObject.SetActive(true);
        }

        m_footprintVisualsActive = true;
    }

    public void HideTerrainFootprintVisuals()
    {
        // Cleared first so FrameUpdate stops pulsing the visuals being hidden.
        m_footprintVisualsActive = false;
        
        for (int i = 0; i < m_terrainFootprintVisuals.Count; i++)
        {
            m_terrainFootprintVisuals[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < m_outOfBoundsFootprintVisuals.Count; i++)
        {
            m_outOfBoundsFootprintVisuals[i].gameObject.SetActive(false);
        }
    }
}
