// Layer masks for the physics queries. The layers: Structure 8, Wall 9, PlayerClickable 10
// (Unity's user layers start at 8; UISystem compares layer numbers, the highest wins, so a unit
// put on the Wall layer is picked before other structures).
public static class Layers
{
	public const int structure = 1 << 8;
	public const int wall = 1 << 9;
	public const int allStructures = structure | wall;
	public const int playerClickable = allStructures | (1 << 10);
}
