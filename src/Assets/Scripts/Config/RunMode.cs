/// <summary>
/// Ten run modes, numbered in declaration order from 0 (normal) to 9 (kartridge).
/// </summary>
public enum RunMode
{
	normal,
	alpha,
	debug,
	eventDemo,
	stageDemo,
	freeDemo,
	twitchDemo,
	standalone,
	steam,
	kartridge
}
