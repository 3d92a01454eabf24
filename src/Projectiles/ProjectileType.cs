/// <summary>
/// Five projectile kinds, numbered 0 to 4 in order; parabolic is the default.
/// </summary>
public enum ProjectileType
{
	parabolic,
	homing,
	straightLine,
	melee,
	macrossHoming
}
