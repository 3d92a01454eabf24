// Pathing breaks cost ties by the lower value
public enum PathingDirection
{
	/// <summary>
	/// Order matters: left wins any tie and up loses every tie.
	/// </summary>
	left,
	right,
	down,
	up
}
