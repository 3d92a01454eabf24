/// <summary>
/// QueenAnt's Think branches on these: moving, droppingEggs, grabbingCake.
/// </summary>
public enum QueenAntState
{
	moving,
	droppingEggs,
	grabbingCake
}
