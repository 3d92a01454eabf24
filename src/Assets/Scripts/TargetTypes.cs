/// <summary>
/// Lists the target kinds; none is 0, so an unset field reads as none.
/// </summary>
public enum TargetTypes
{
	none,
	point,
	structure,
	seriesOfExplosions,
	line,
	radialArea
}
