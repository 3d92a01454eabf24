using UnityEngine;

//A piece of the level's terrain placed from the Tiled map (trees, rocks, water, tower mounts...).
//It takes up the grid squares of its footprint and says what may pass or be built on them.
public class TerrainObject : MonoBehaviour
{
	public GridCoords m_footprint = new GridCoords(1, 1);
	public bool m_groundPathingAllowed;
	public bool m_flyerPathingAllowed = true;
	public bool m_wallConstructionAllowed;
	public bool m_towerConstructionAllowed; //whether a tower can be mounted on this terrain
	public Transform m_towerAttachPoint; //where a tower mounted on this terrain sits

	public GridCoords m_gridPosition { get; private set; } //origin (lower-left square) of the footprint

	//the transform is at the lower-left corner of the footprint (Level places it so)
	public void Initialize()
	{
		Vector3 pos = transform.position;
		// Rounds to the nearest square, so a position of (3.4, 6.6) gives square (3, 7).
		m_gridPosition = new GridCoords(Mathf.RoundToInt(pos.x), Mathf.RoundToInt(pos.y));
		// The position is assigned before registering so the grid sees this object's current
		// square.
		Grid.Get().SetGridTerrainObject(this);
	}
}
