/// <summary>
/// Kind of damage dealt; tower abilities set ability on their projectiles.
/// </summary>
public enum DamageType
{
	normal,
	ability
}
