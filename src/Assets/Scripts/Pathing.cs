/*
 * A* search over the grid from Grid.Get(), run entirely inside the four-argument constructor,
 * which leaves m_pathFound, m_pathCost and m_path for the caller to read. CreatePath closes the
 * start square and calls Scan. Scan expands the current square's neighbours from AdjacentPositions
 * into the open list, keeps the cheapest parent for each, and recurses into the open square with
 * the lowest gCost + hCost until one lies inside the destination footprint. Every square visited
 * is kept in m_fullList by position, and parents are positions, so CreatePath walks back through
 * that dictionary to build the path. The pathing type changes which neighbours are offered and,
 * for flyers, the tie-break.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

internal class AdjacentPosition
{
	/// <summary>
	/// A candidate neighbour: its position, the PathingDirection it was reached by (as an int), and
	/// the cost added on top of the base step of 1.
	/// </summary>
	public GridCoords position = null;
	public int direction = 0;
	public int additionalCost = 0;

	public AdjacentPosition()
	{
		this.position = null;
		this.direction = 0;
		this.additionalCost = 0;
	}
	public AdjacentPosition(GridCoords position, PathingDirection direction)
	{
		this.position = position;
		this.direction = (int)direction;
		this.additionalCost = 0;
	}
	public AdjacentPosition(GridCoords position, PathingDirection direction, int additionalCost)
	{
		this.position = position;
		this.direction = (int)direction;
		this.additionalCost = additionalCost;
	}
}

internal class PathingSquare
{
	/// <summary>
	/// Search node whose parent is a position rather than a node; parent is null only for the
	/// start, and closed marks squares already expanded.
	/// </summary>
	public GridCoords position = null;
	public GridCoords parent = null;
	public int gCost = 0;
	public int hCost = 0;
	public int direction = 0;
	public bool closed = false;

	public PathingSquare()
	{
		this.position = null;
		this.parent = null;
		this.gCost = 0;
		this.hCost = 0;
		this.direction = 0;
		this.closed = false;
	}
	public PathingSquare(GridCoords position, GridCoords parent, int gCost, int hCost, int direction)
	{
		this.position = position;
		this.parent = parent;
		this.gCost = gCost;
		this.hCost = hCost;
		this.direction = direction;
		this.closed = false;
	}
}

public class Pathing
{
	/// <summary>
	/// m_path runs from the start to the reached destination tile, both included. It stays empty
	/// and m_pathFound false when no path exists or the parameterless constructor was used.
	/// </summary>
	public bool m_pathFound = false;
	public int m_pathCost = 0;
	public List<GridCoords> m_path = new List<GridCoords>();
	/// <summary>
	/// Every square seen so far, open or closed; lookups with newly built coordinates rely on
	/// GridCoords equality and hashing.
	/// </summary>
	Dictionary<GridCoords, PathingSquare> m_fullList = new Dictionary<GridCoords, PathingSquare>();
	/// <summary>
	/// Squares that have been discovered but not yet expanded; it is searched linearly on every
	/// step.
	/// </summary>
	List<PathingSquare> m_openList = new List<PathingSquare>();
					
	private GridCoords m_start = null;
	private GridCoords m_destinationOrigin = null;
	private GridCoords m_destinationFootprint = null;
	private GridCoords m_destinationCenter = null;
	private PathingType m_pathingType = PathingType.ground;

	/// <summary>
	/// Up to two tiles beyond a blocked neighbour are tried as landings, so a jump ends two or
	/// three tiles from where it starts.
	/// </summary>
	private const int C_GRASSHOPPER_MAX_JUMP = 2;
	/// <summary>
	/// Added to the base step of 1, so a jump adds 6 to gCost.
	/// </summary>
	private const int c_grasshopperJumpCost = 5;

	//Constructor calls our algorithm
	public Pathing()
	{
	}
	public Pathing(GridCoords start, GridCoords destinationOrigin, GridCoords destinationFootprint, PathingType pathingType = PathingType.ground)
	{
		CreatePath(start, destinationOrigin, destinationFootprint, pathingType);
	}

	//Main path algorithm
	private void CreatePath(GridCoords start, GridCoords destinationOrigin, GridCoords destinationFootprint, PathingType pathingType)
	{
		//Setup some basic information
		m_start = start;
		// The destination is a rectangle of footprint.x by footprint.y tiles, with
		// destinationOrigin at its lowest corner.
		m_destinationOrigin = destinationOrigin;
		m_destinationFootprint = destinationFootprint;
		m_pathingType = pathingType;
		// The heuristic target is the footprint centre by integer division, e.g. origin (4,6) with
		// footprint (3,2) gives (5,7).
		m_destinationCenter = new GridCoords(m_destinationOrigin.x + (m_destinationFootprint.x / 2), m_destinationOrigin.y + (m_destinationFootprint.y / 2));

		//Setup our start and make current as that
		PathingSquare currentSquare = new PathingSquare(m_start, null, 0, 0, 0);
		// The start is closed at once and never enters the open list, so Scan never offers it
		// again.
		m_fullList.Add(m_start, currentSquare);
		m_fullList[m_start].closed = true;

		//Scan and find the destination
		PathingSquare lastSquare = Scan(currentSquare);

		if (lastSquare == null) {
			// A blocked search leaves m_path empty and m_pathCost at 0.
			m_pathFound = false;
		} else {
			//Trace us back
			this.m_pathCost = lastSquare.gCost;
			// The destination's gCost already includes jump costs, e.g. three plain steps plus one
			// jump give 3 + 6 = 9.
			PathingSquare currentTrace = lastSquare;

			while (true) {
				// Inserting at index 0 while walking parents reverses the trace, so m_path starts
				// at the start square.
				m_path.Insert(0, currentTrace.position);

				if (currentTrace.parent != null) {
					// Every parent position was added to m_fullList before any child pointed to
					// it, so this lookup finds it.
					currentTrace = m_fullList[currentTrace.parent];
				} else {
					break;
				}
			}

			m_pathFound = true;
		}
	}

	private PathingSquare Scan(PathingSquare scanSquare)
	{
		// Each call expands one square and then recurses into the next, so recursion depth grows
		// with the number of squares expanded.
		GridCoords position = scanSquare.position;
		List<AdjacentPosition> adjacents = AdjacentPositions(position);

		//For each adjacent spot not in our full list, put them in and in our open list
		for (int adjCounter = 0; adjCounter < adjacents.Count; adjCounter++) {
			GridCoords currentPosition = adjacents[adjCounter].position;

			//Am I closed already?
			if (SquareIsClosed(currentPosition)) {
				// Closed squares already have their final cost in this search.
				continue;
			}

			// A plain step adds 1, and a grasshopper jump adds 1 + 5 = 6.
			int gCost = scanSquare.gCost + 1 + adjacents[adjCounter].additionalCost;
		
			//In open list?
			PathingSquare squareAlreadyExists = SquareInOpenListWithSamePosition(currentPosition);
			if (squareAlreadyExists != null) {
				//if we found a faster way or we were in a list but with invalid tiles (no gold) and now we're unobstructed, keep going!
				if (squareAlreadyExists.gCost > gCost || 
				    (m_pathingType != PathingType.flyer && squareAlreadyExists.gCost == gCost && squareAlreadyExists.direction > adjacents[adjCounter].direction)
				    ) {
					// A cheaper route takes over the parent. For non-flyers, an equal-cost route
					// also wins when its direction value is lower, matching the tie-break used to
					// pick the next square. hCost stays unchanged because the position is the
					// same.
					squareAlreadyExists.gCost = gCost;
					squareAlreadyExists.parent = scanSquare.position;
					squareAlreadyExists.direction = adjacents[adjCounter].direction;
				}

				continue;
			} else {			
				//Put us in the list
				int hCost = Mathf.Abs(currentPosition.x - m_destinationCenter.x) + Mathf.Abs(currentPosition.y - m_destinationCenter.y);
				PathingSquare psq = new PathingSquare(currentPosition, scanSquare.position, gCost, hCost, adjacents[adjCounter].direction);
				// New squares go into both collections, and m_fullList keeps them after they leave
				// the open list.
				m_fullList.Add(psq.position, psq);
				m_openList.Add(psq);
			}
		}

		//Find minimum F (smallest traveled plus remaining distance) and jump to it
		int minF = -1;
		PathingSquare minSquare = null;

		for (int i = 0; i < m_openList.Count; i++) {
			PathingSquare psCur = m_openList[i];
			int fTotalCost = psCur.gCost + psCur.hCost;

			// Note: Because we're 2-directional, there are some zigzag paths that can be equal to straight paths
			// To bias things towards longer straight paths (looks nicer), if cost is equal, prefer one direct (like up/down/left/right)
			if (minSquare == null || fTotalCost < minF || (fTotalCost == minF && psCur.direction < minSquare.direction)) {
				minF = fTotalCost;
				minSquare = psCur;
			}
		}

		//If NULL, then that means path was blocked or couldn't find destination
		if (minSquare == null) {
			// An empty open list means every reachable square was expanded without reaching the
			// footprint.
			return null;
		}

		//We're done with this square, so remove it and close it
		m_openList.Remove(minSquare);
		minSquare.closed = true;

		//BUT IS IT THE DESTINATION?
		for (int i = 0; i < m_destinationFootprint.x; i++) {
			// Tests every tile of the footprint; a zero dimension means no tile can match.
			for (int j = 0; j < m_destinationFootprint.y; j++) {
				if (minSquare.position == m_destinationOrigin+new GridCoords(i, j)) {
					return minSquare;
				}
			}
		}

		//Recursivley keep scanning until we find it
		return Scan(minSquare);
	}

	private bool SquareIsClosed(GridCoords position)
	{
		if (m_fullList.ContainsKey(position)) {
			// Positions not yet seen do not count as closed.
			return m_fullList[position].closed;
		}

		return false;
	}

	private PathingSquare SquareInOpenListWithSamePosition(GridCoords position)
	{
		// A square in m_fullList but not in m_openList has been closed, so null here covers both
		// unseen and closed squares.
		if (m_fullList.ContainsKey(position)) {
			PathingSquare ps = m_fullList[position];

			//Is it in our open list though??
			if (m_openList.Contains(ps)) {
				return ps;
			}
		}

		return null;
	}

	//First is X, second is Y
	private List<AdjacentPosition> AdjacentPositions(GridCoords startPosition)
	{
		// Neighbours come out in the order left, right, down, up. Each step is checked against the
		// grid bounds before the pathing test, and each axis is only tried when the other
		// coordinate lies inside the grid.
		List<AdjacentPosition> results = new List<AdjacentPosition>();
		GridCoords newPos;
		Grid grid = Grid.Get();

		switch (m_pathingType) {
		// Ground units take only the orthogonal neighbours that GroundPathingAllowedFast accepts.
		case PathingType.ground:
			if ((startPosition.y >= 0) && (startPosition.y < grid.m_size.y)) {
				if (startPosition.x > 0) {
					newPos = new GridCoords(startPosition.x-1, startPosition.y);
					if (grid.GroundPathingAllowedFast(newPos)) {
						results.Add(new AdjacentPosition(newPos, PathingDirection.left));
					}
				}

				if ((startPosition.x+1) < grid.m_size.x) {
					newPos = new GridCoords(startPosition.x+1, startPosition.y);
					if (grid.GroundPathingAllowedFast(newPos)) {
						results.Add(new AdjacentPosition(newPos, PathingDirection.right));
					}
				}
			}
				
			if ((startPosition.x >= 0) && (startPosition.x < grid.m_size.x)) {
				if (startPosition.y > 0) {
					newPos = new GridCoords(startPosition.x, startPosition.y-1);
					if (grid.GroundPathingAllowedFast(newPos)) {
						results.Add(new AdjacentPosition(newPos, PathingDirection.down));
					}
				}

				if ((startPosition.y+1) < grid.m_size.y) {
					newPos = new GridCoords(startPosition.x, startPosition.y+1);
					if (grid.GroundPathingAllowedFast(newPos)) {
						results.Add(new AdjacentPosition(newPos, PathingDirection.up));
					}
				}
			}
			break;
		// Same as ground, but tested with FlyerPathingAllowedFast.
		case PathingType.flyer:
			if ((startPosition.y >= 0) && (startPosition.y < grid.m_size.y)) {
				if (startPosition.x > 0) {
					newPos = new GridCoords (startPosition.x-1, startPosition.y);
					if (grid.FlyerPathingAllowedFast (newPos)) {
						results.Add (new AdjacentPosition(newPos, PathingDirection.left));
					}
				}
				if ((startPosition.x+1) < grid.m_size.x) {
					newPos = new GridCoords (startPosition.x + 1, startPosition.y);
					if (grid.FlyerPathingAllowedFast (newPos)) {
						results.Add (new AdjacentPosition(newPos, PathingDirection.right));
					}
				}
			}
			if ((startPosition.x >= 0) && (startPosition.x < grid.m_size.x)) {
				if (startPosition.y > 0) {
					newPos = new GridCoords (startPosition.x, startPosition.y-1);
					if (grid.FlyerPathingAllowedFast (newPos)) {
						results.Add (new AdjacentPosition(newPos, PathingDirection.down));
					}
				}
				if ((startPosition.y+1) < grid.m_size.y) {
					newPos = new GridCoords (startPosition.x, startPosition.y+1);
					if (grid.FlyerPathingAllowedFast (newPos)) {
						results.Add (new AdjacentPosition(newPos, PathingDirection.up));
					}
				}
			}
			break;
		// Grasshoppers take a walkable neighbour as usual; when it is blocked, they look further
		// in the same direction for the first tile GroundPathingAllowed accepts.
		case PathingType.grasshopper:
			if ((startPosition.y >= 0) && (startPosition.y < grid.m_size.y)) {
				if (startPosition.x > 0) {
					newPos = new GridCoords(startPosition.x-1, startPosition.y);

					if (grid.GroundPathingAllowedFast(newPos)) {
						results.Add(new AdjacentPosition(newPos, PathingDirection.left));
					} else {
						// Grasshoppers can jump over stuff that isn't pathable!
						for (int i = 1; i <= C_GRASSHOPPER_MAX_JUMP; i++) {
							// Each pass moves one tile further out. E.g. from (3,5) with (2,5)
							// blocked, it tries (1,5) and then (0,5), and the first allowed tile
							// becomes the neighbour at cost c_grasshopperJumpCost.
							newPos += new GridCoords(-1, 0);
							if (grid.GroundPathingAllowed(newPos)) {
								results.Add(new AdjacentPosition(newPos, PathingDirection.left, c_grasshopperJumpCost));
								// Only the nearest landing tile is offered in each direction.
								break;
							}
						}
					}
				}

				if ((startPosition.x+1) < grid.m_size.x) {
					newPos = new GridCoords(startPosition.x+1, startPosition.y);

					if (grid.GroundPathingAllowedFast(newPos)) {
						results.Add(new AdjacentPosition(newPos, PathingDirection.right));
					} else {
						// Grasshoppers can jump over stuff that isn't pathable!
						for (int i = 1; i <= C_GRASSHOPPER_MAX_JUMP; i++) {
							newPos += new GridCoords(+1, 0);
							if (grid.GroundPathingAllowed(newPos)) {
								results.Add(new AdjacentPosition(newPos, PathingDirection.right, c_grasshopperJumpCost));
								break;
							}
						}
					}
				}
			}

			if ((startPosition.x >= 0) && (startPosition.x < grid.m_size.x)) {
				if (startPosition.y > 0) {
					newPos = new GridCoords(startPosition.x, startPosition.y-1);

					if (grid.GroundPathingAllowedFast(newPos)) {
						results.Add(new AdjacentPosition(newPos, PathingDirection.down));
					} else {
						// Grasshoppers can jump over stuff that isn't pathable!
						for (int i = 1; i <= C_GRASSHOPPER_MAX_JUMP; i++) {
							newPos += new GridCoords(0, -1);
							if (grid.GroundPathingAllowed(newPos)) {
								results.Add(new AdjacentPosition(newPos, PathingDirection.down, c_grasshopperJumpCost));
								break;
							}
						}
					}
				}

				if ((startPosition.y+1) < grid.m_size.y) {
					newPos = new GridCoords(startPosition.x, startPosition.y+1);

					if (grid.GroundPathingAllowedFast(newPos)) {
						results.Add(new AdjacentPosition(newPos, PathingDirection.up));
					} else {
						// Grasshoppers can jump over stuff that isn't pathable!
						for (int i = 1; i <= C_GRASSHOPPER_MAX_JUMP; i++) {
							newPos += new GridCoords(0, 1);
							if (grid.GroundPathingAllowed(newPos)) {
								results.Add(new AdjacentPosition(newPos, PathingDirection.up, c_grasshopperJumpCost));
								break;
							}
						}
					}
				}
			}
			break;
		}

		return results;
	}
}
