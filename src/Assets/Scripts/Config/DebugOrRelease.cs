/// <summary>
/// Holds one of two values, debug or release, and no other data.
/// </summary>
public enum DebugOrRelease
{
	debug,
	release
}
