/// <summary>
/// Ways a tower can rank targets: advance, buffs or hit points.
/// </summary>
public enum TowerTargetPriority
{
	farthestAdvanced,
	maximizeBuffs,
	highestHP
}
