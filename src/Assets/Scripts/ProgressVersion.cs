// saved as int in PlayerProgressProto.m_version; progress saved before the beta (0) is reset on load
public enum ProgressVersion
{
	/// <summary>
	/// Load compares saved versions against this; records below it are reset.
	/// </summary>
	beta = 1
}
