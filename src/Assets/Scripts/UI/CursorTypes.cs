/// <summary>
/// Its only value, normal, is 0 and so also the default.
/// </summary>
public enum CursorTypes
{
	normal
}
