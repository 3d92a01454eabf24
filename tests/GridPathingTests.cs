using System.Collections.Generic;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class GridPathingTests
{
	Grid m_grid;

	public GridPathingTests()
	{
		PlayerLoop.Reset();
		GameObjects.Create<UnitSystem>(us =>
		{
			us.m_footprintVisualPrefab = PlayerLoop.BuildAsset(() =>
			{
				GameObject go = new GameObject("FootprintVisual");
				go.AddComponent<FootprintVisual>().m_spriteRenderer = go.AddComponent<SpriteRenderer>();
				return go;
			});
		});
		m_grid = GameObjects.Create<Grid>(g =>
		{
			g.m_gridLinePrefab = PlayerLoop.BuildAsset(() =>
			{
				GameObject go = new GameObject("GridLine");
				go.AddComponent<LineRenderer>();
				return go;
			});
		});
		m_grid.GenerateGrid(new GridCoords(5, 5));
	}

	// a structure on the grid, placed as Player.ValidatePathingForStructure places its test unit
	StructureUnit AddStructure(int x, int y, int width, int height, bool blocksPathing = true)
	{
		StructureUnit unit = GameObjects.Create<StructureUnit>(u =>
		{
			u.m_buildCost = new Resources();
			u.m_footprint = new GridCoords(width, height);
			u.m_blocksPathing = blocksPathing;
		});
		unit.m_gridPosition = new GridCoords(x, y);
		m_grid.AddGridOccupyingUnit(unit, false);
		return unit;
	}

	// a piece of terrain, placed as Level places it (transform at the lower-left corner, then Initialize)
	TerrainObject AddTerrain(int x, int y, int width, int height, bool ground, bool flyer)
	{
		TerrainObject terrain = GameObjects.Create<TerrainObject>(t =>
		{
			t.m_footprint = new GridCoords(width, height);
			t.m_groundPathingAllowed = ground;
			t.m_flyerPathingAllowed = flyer;
		});
		terrain.transform.position = new Vector3(x, y, 0f);
		terrain.Initialize();
		return terrain;
	}

	Pathing Path(GridCoords start, GridCoords destination, PathingType type = PathingType.ground)
	{
		return new Pathing(start, destination, new GridCoords(1, 1), type);
	}

	void AssertWalkable(Pathing path, GridCoords start, GridCoords destination)
	{
		Assert.True(path.m_pathFound);
		Assert.Equal(start, path.m_path[0]);
		Assert.Equal(destination, path.m_path[path.m_path.Count - 1]);
		for (int i = 1; i < path.m_path.Count; i++)
		{
			Assert.Equal(1, GridCoords.ManhattanDistance(path.m_path[i - 1], path.m_path[i]));
			Assert.True(m_grid.GroundPathingAllowed(path.m_path[i]), "path steps on a blocked square " + path.m_path[i]);
		}
		Assert.Equal(path.m_path.Count - 1, path.m_pathCost);
	}

	[Fact]
	public void GroundPathGoesAroundABlockerByTheShortestWayAndStraightOnceItIsCleared()
	{
		GridCoords start = new GridCoords(0, 0);
		GridCoords goal = new GridCoords(4, 0);

		StructureUnit wall = AddStructure(2, 0, 1, 3);
		Pathing around = Path(start, goal);
		AssertWalkable(around, start, goal);
		Assert.Equal(10, around.m_pathCost); // up 3, across 4, down 3
		Assert.Contains(new GridCoords(2, 3), around.m_path);

		m_grid.ClearGridOccupyingUnit(wall, false);
		Pathing straight = Path(start, goal);
		AssertWalkable(straight, start, goal);
		Assert.Equal(4, straight.m_pathCost);
	}

	[Fact]
	public void PathEndsOnTheFirstSquareReachedOfTheDestinationFootprint()
	{
		Pathing path = new Pathing(new GridCoords(0, 3), new GridCoords(3, 2), new GridCoords(2, 2));

		Assert.True(path.m_pathFound);
		Assert.Equal(new GridCoords(3, 3), path.m_path[path.m_path.Count - 1]);
		Assert.Equal(3, path.m_pathCost);
	}

	[Fact]
	public void WalledInGroundFindsNoPathWhileFlyersPassOverStructuresButNotBlockingTerrain()
	{
		GridCoords start = new GridCoords(0, 2);
		GridCoords goal = new GridCoords(4, 2);
		AddStructure(2, 0, 1, 3);
		AddStructure(2, 3, 1, 2);

		Pathing ground = Path(start, goal);
		Assert.False(ground.m_pathFound);
		Assert.Empty(ground.m_path);

		Pathing flyer = Path(start, goal, PathingType.flyer);
		Assert.True(flyer.m_pathFound);
		Assert.Equal(4, flyer.m_pathCost);

		AddTerrain(3, 0, 1, 5, false, false);
		Assert.False(Path(start, goal, PathingType.flyer).m_pathFound);
		Assert.False(Path(goal, start, PathingType.flyer).m_pathFound);
	}

	[Fact]
	public void GrasshoppersJumpWallsUpToTwoSquaresThickAtAnExtraCost()
	{
		GridCoords start = new GridCoords(0, 2);
		GridCoords goal = new GridCoords(4, 2);
		AddTerrain(2, 0, 2, 5, false, true);

		Pathing jump = Path(start, goal, PathingType.grasshopper);
		Assert.True(jump.m_pathFound);
		Assert.Equal(new List<GridCoords> { start, new GridCoords(1, 2), goal }, jump.m_path);
		Assert.Equal(1 + 1 + 5, jump.m_pathCost);
		Assert.Equal(1 + 5, Path(goal, new GridCoords(1, 2), PathingType.grasshopper).m_pathCost);

		AddTerrain(1, 0, 1, 5, false, true);
		Assert.False(Path(start, goal, PathingType.grasshopper).m_pathFound);
		Assert.False(Path(goal, start, PathingType.grasshopper).m_pathFound);
	}

	[Fact]
	public void GridFlagsFollowTerrainAndStructures()
	{
		StructureUnit decoration = AddStructure(0, 0, 2, 1, false);
		Assert.True(m_grid.GroundPathingAllowed(new GridCoords(1, 0)));
		Assert.True(m_grid.WallConstructionAllowed(new GridCoords(1, 0)));

		decoration.m_placementMode = PlacementMode.grid;
		m_grid.ClearGridOccupyingUnit(decoration, false);
		m_grid.AddGridOccupyingUnit(decoration, false);
		Assert.True(m_grid.GroundPathingAllowed(new GridCoords(1, 0)));
		Assert.False(m_grid.WallConstructionAllowed(new GridCoords(1, 0)));

		AddTerrain(3, 3, 2, 2, true, false);
		Assert.True(m_grid.GroundPathingAllowed(new GridCoords(4, 4)));
		Assert.False(m_grid.FlyerPathingAllowed(new GridCoords(4, 4)));
		Assert.False(m_grid.WallConstructionAllowed(new GridCoords(4, 4)));
		Assert.True(m_grid.WallConstructionAllowed(new GridCoords(2, 4)));
		// a piece hanging over the grid's edge takes the squares inside it
		AddTerrain(4, 0, 2, 1, false, false);
		Assert.False(m_grid.GroundPathingAllowed(new GridCoords(4, 0)));

		Assert.False(m_grid.GroundPathingAllowed(new GridCoords(5, 0)));
		Assert.False(m_grid.GroundPathingAllowed(new GridCoords(0, -1)));
		Assert.Null(m_grid.GetGridOccupyingUnits(new GridCoords(0, 5)));
	}

	[Fact]
	public void StructureCentreAndFootprintOriginConvertBothWays()
	{
		GridCoords odd = new GridCoords(3, 3);
		GridCoords even = new GridCoords(2, 2);

		Assert.Equal(new FVector2(2.5f, 3.5f), m_grid.WorldPositionForStructure(new GridCoords(1, 2), odd));
		Assert.Equal(new GridCoords(1, 2), m_grid.CalculateOriginGridCoords(new FVector2(2.5f, 3.5f), odd));
		Assert.Equal(new FVector2(2, 3), m_grid.WorldPositionForStructure(new GridCoords(1, 2), even));
		Assert.Equal(new GridCoords(1, 2), m_grid.CalculateOriginGridCoords(new FVector2(2, 3), even));
		// a centre a little off still snaps to the nearest line between squares
		Assert.Equal(new GridCoords(1, 2), m_grid.CalculateOriginGridCoords(new FVector2(1.75f, 3.25f), even));
		Assert.Equal(new GridCoords(2, 3), m_grid.GetGridCoordsFromWorldPosition(new FVector2(2.99f, 3.01f)));
		Assert.Equal(new FVector2(2.5f, 3.5f), m_grid.WorldPositionForCenterOfGridBox(new GridCoords(2, 3)));
	}

	[Fact]
	public void PlacementChecksRefuseOccupiedUnbuildableAndOffGridSquares()
	{
		Player player = GameObjects.Create<Player>();
		StructureUnit tower = GameObjects.Create<StructureUnit>(u =>
		{
			u.m_buildCost = new Resources();
			u.m_footprint = new GridCoords(2, 2);
		});

		Assert.True(player.ValidateGridClearForStructure(new GridCoords(3, 3), tower));
		Assert.False(player.ValidateGridClearForStructure(new GridCoords(4, 3), tower)); // hangs over the edge
		Assert.False(player.ValidateGridClearForStructure(new GridCoords(-1, 0), tower));

		AddStructure(1, 1, 1, 1);
		Assert.False(player.ValidateGridClearForStructure(new GridCoords(0, 0), tower));
		Assert.True(player.ValidateGridClearForStructure(new GridCoords(2, 0), tower));

		AddTerrain(3, 1, 1, 1, false, true);
		Assert.False(player.ValidateGridClearForStructure(new GridCoords(2, 0), tower));

		// tower mounts: a free mount structure, or empty terrain that allows towers
		StructureUnit mount = AddStructure(0, 4, 1, 1);
		mount.m_towerMount = true;
		Assert.True(player.ValidateMountedTowerPlacement(new GridCoords(0, 4)));
		mount.m_unitMountedOnThisStructure = tower;
		Assert.False(player.ValidateMountedTowerPlacement(new GridCoords(0, 4)));

		TerrainObject hill = AddTerrain(4, 4, 1, 1, false, true);
		Assert.False(player.ValidateMountedTowerPlacement(new GridCoords(4, 4)));
		hill.m_towerConstructionAllowed = true;
		Assert.True(player.ValidateMountedTowerPlacement(new GridCoords(4, 4)));
		Assert.False(player.ValidateMountedTowerPlacement(new GridCoords(2, 2)));
	}
}
