/// <summary>
/// Phases of grasshopper movement: moving, then a jump's prep, flight and landing.
/// </summary>
public enum GrasshopperState
{
	moving,
	jumpPrep,
	jumping,
	jumpLand
}
