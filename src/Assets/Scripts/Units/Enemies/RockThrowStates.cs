/// <summary>
/// Two phases of a rock throw: picking up, then throwing.
/// </summary>
public enum RockThrowStates
{
	pickingUp,
	throwing
}
