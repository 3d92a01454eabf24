/// <summary>
/// States a harvestable structure can be in; its interact command shows only while idle.
/// </summary>
public enum HarvestableStates
{
	idle,
	workerAssigned,
	dead
}
