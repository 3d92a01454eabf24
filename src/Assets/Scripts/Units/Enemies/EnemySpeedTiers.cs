/// <summary>
/// Enemy speed tiers from slowest to fastest, plus a separate queen ant tier.
/// </summary>
public enum EnemySpeedTiers
{
	tier1Slowest,
	tier2Slow,
	tier3Medium,
	tier4Fast,
	tier5Fastest,
	antQueen
}
