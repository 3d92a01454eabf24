/// <summary>
/// idle is an alias of none; both are 0 and compare equal.
/// </summary>
public enum PlacementMode
{
	none,
	idle = none,
	free,
	grid,
	onTowerMount,
	rollingPin
}
