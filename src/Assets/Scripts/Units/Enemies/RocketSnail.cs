/// <summary>
/// An enemy that starts at one speed tier and changes to another once damage brings its HP down to
/// the part beneath the overlay. The change also applies a stun buff and plays an animation and a
/// sound, once per life. StrengthRating rates each HP part at its own tier's speed.
/// </summary>
public class RocketSnail : EnemyUnit
{
	public EnemySpeedTiers m_initialSpeedTier;

	public EnemySpeedTiers m_transformSpeedTier;

	public EnemyBuff m_loseRocketStunBuff;

	public AudioData m_loseRocketSound;

	private bool m_isTransformed;

	protected override void InitializeProperties()
	{
		m_speedTier = m_initialSpeedTier;
		m_isTransformed = false;
		base.InitializeProperties();
	}

	public override void TakeDamage(int amount, Unit caster, DamageType dmgType, bool ignoreInvulnerable = false)
	{
		base.TakeDamage(amount, caster, dmgType, ignoreInvulnerable);
		// The threshold is max HP minus overlay HP: 100 max with 40 overlay transforms at 60 or
		// below. m_isTransformed stops it repeating.
		if (m_currentHP <= m_maxHP - m_overlayHP && !m_isTransformed)
		{
			m_isTransformed = true;
			m_speedTier = m_transformSpeedTier;
			UpdateCurrentSpeed();
			Buff.CreateBuff(m_loseRocketStunBuff, this, this);
			AnimationSystem.TriggerAnim(m_animator, AnimTriggers.loseRocket);
			AudioEngine.Play(m_loseRocketSound);
		}
	}

	public override int StrengthRating()
	{
		// m_speedTier is the initial tier only until the transform, so the rating is computed from
		// the tier in use at the time of the call.
		FixedPoint rocketStrength = (FixedPoint)m_overlayHP * EnemyUnit.SpeedFromTier(m_speedTier) * m_STRFactor;
		FixedPoint transformedStrength = (FixedPoint)(m_maxHP - m_overlayHP) * EnemyUnit.SpeedFromTier(m_transformSpeedTier) * m_STRFactor;
		return FixedPoint.FloorToInt(rocketStrength + transformedStrength);
	}
}
