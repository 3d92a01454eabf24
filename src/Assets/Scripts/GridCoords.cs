/*
 * The ==, != and Equals members compare x and y, and GetHashCode mixes the same two fields, so
 * equal coordinates hash alike and can key dictionaries. The + and - operators return new
 * instances and leave their operands unchanged. The implicit bool conversion lets a possibly null
 * reference be tested directly in a condition.
 */
using System;
using UnityEngine;

//Integer coordinates of a grid square (or a size in squares, e.g. a footprint). Compared by value.
[Serializable]
public class GridCoords
{
	public int x;
	public int y;

	public GridCoords()
	{
		this.x = 0;
		this.y = 0;
	}
	public GridCoords(int x, int y)
	{
		this.x = x;
		this.y = y;
	}

	public static int ManhattanDistance(GridCoords gc1, GridCoords gc2)
	{
		// For example, (1, 2) and (4, 0) are 3 + 2 = 5 apart.
		return Mathf.Abs(gc1.x - gc2.x) + Mathf.Abs(gc1.y - gc2.y);
	}

	//Operator overloads
	#region Operator overloads
	public static bool operator ==(GridCoords gc1, GridCoords gc2)
	{
		// Two nulls count as equal; ReferenceEquals is used so these checks don't recurse into
		// this operator.
		if (System.Object.ReferenceEquals(gc1, gc2)) { return true; }
		if (System.Object.ReferenceEquals(gc1, null)) { return false; }
		if (System.Object.ReferenceEquals(gc2, null)) { return false; }
		return ((gc1.x == gc2.x) && (gc1.y == gc2.y));
	}
	public static bool operator !=(GridCoords gc1, GridCoords gc2)
	{
		return !(gc1 == gc2);
	}

	public static GridCoords operator +(GridCoords gc1, GridCoords gc2)
	{
		return new GridCoords(gc1.x + gc2.x, gc1.y + gc2.y);
	}
	public static GridCoords operator -(GridCoords gc1, GridCoords gc2)
	{
		return new GridCoords(gc1.x - gc2.x, gc1.y - gc2.y);
	}
	#endregion

	public override bool Equals(object obj)
	{
		GridCoords objAsGridCoords = obj as GridCoords;
		if (System.Object.ReferenceEquals(objAsGridCoords, null)) { return false; }

		return (objAsGridCoords.x == this.x && objAsGridCoords.y == this.y);
	}
	public override int GetHashCode()
	{
		int hash = 13;
		// For example, (2, 3) hashes to (13 * 7 + 2) * 7 + 3 = 654.
		hash = (hash * 7) + this.x.GetHashCode();
		hash = (hash * 7) + this.y.GetHashCode();
		return hash;
	}

	//Conversion operators
	//(FVector2 holds the conversions between FVector2 and GridCoords)
	public static implicit operator bool(GridCoords coords)
	{
		return !System.Object.ReferenceEquals(coords, null);
	}
	public static implicit operator Vector2(GridCoords coords)
	{
		return new Vector2(coords.x, coords.y);
	}

	public override string ToString()
	{
		return "(" + x + ", " + y + ")";
	}
}
