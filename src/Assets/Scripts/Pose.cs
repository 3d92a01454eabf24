/*
 * Asset storing a pose as lists of named rotations and named positions, with control points and
 * targets also kept as named positions. Every array starts empty rather than null, so a new pose
 * can be iterated at once.
 */
using UnityEngine;

[System.Serializable]
public class Pose : ScriptableObject
{
	public RotationValue[] rotations = new RotationValue[0];
	public PositionValue[] positions = new PositionValue[0];
	public PositionValue[] controlPoints = new PositionValue[0];
	public PositionValue[] targets = new PositionValue[0];
}

[System.Serializable]
public class RotationValue
{
	public string name;
	public Quaternion rotation;

	public RotationValue(string name, Quaternion rotation)
	{
		this.name = name;
		this.rotation = rotation;
	}
}

[System.Serializable]
public class PositionValue
{
	public string name;
	public Vector3 position;

	public PositionValue(string name, Vector3 position)
	{
		this.name = name;
		this.position = position;
	}
}
