/// <summary>
/// The worm alternates between these, and only burrowed moves it along its path.
/// </summary>
public enum WormState
{
	burrowed,
	unburrowed
}
