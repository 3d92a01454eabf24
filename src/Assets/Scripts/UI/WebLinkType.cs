/// <summary>
/// Kinds of external web link, with none as the empty choice.
/// </summary>
public enum WebLinkType
{
	none,
	website,
	twitter,
	instagram,
	facebook,
	linkedin,
	storePage
}
