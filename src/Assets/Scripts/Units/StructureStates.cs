/// <summary>
/// Construction, activity, deconstruction, upgrade and worker-assigned states of a structure.
/// </summary>
public enum StructureStates
{
	underConstruction,
	active,
	underDeconstruction,
	upgrading,
	workerAssigned
}
