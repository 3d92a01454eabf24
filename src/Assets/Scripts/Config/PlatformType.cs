/// <summary>
/// pc and standalone are aliases of desktop with the same value 0, so mobile is the only distinct
/// second value.
/// </summary>
public enum PlatformType
{
	desktop,
	pc = desktop,
	standalone = desktop,
	mobile
}
