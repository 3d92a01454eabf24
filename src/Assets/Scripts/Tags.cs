/*
 * Provides string constants for map bounds, spawn points, terrain objects and units.
 */
using UnityEngine;

public class Tags
{
	public const string mapBounds = "MapBounds";
	public const string spawnPoints = "SpawnPoints";
	public const string terrainObjects = "TerrainObjects";
	public const string units = "Units";
}
