/// <summary>
/// Spider's Think cycle: moving, then webStart and webFinsh while casting.
/// </summary>
public enum SpiderState
{
	moving,
	webStart,
	webFinsh
}
