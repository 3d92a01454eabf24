/// <summary>
/// An enemy that gets a damaged look, a buff and a sound the first time its HP falls m_transformHP
/// below max. It never takes cake and dies where it would head back to spawn.
/// </summary>
public class TrojanHorse : EnemyUnit
{
	public int m_transformHP;

	public EnemyBuff m_transformBuff;

	public AudioData m_transformSound;

	private bool m_isTransformed;

	protected override void InitializeProperties()
	{
		m_isTransformed = false;
		base.InitializeProperties();
	}

	public override void TakeDamage(int amount, Unit caster, DamageType dmgType, bool ignoreInvulnerable = false)
	{
		base.TakeDamage(amount, caster, dmgType, ignoreInvulnerable);
		// 200 max HP with a transformHP of 50 transforms at 150 or below, once.
		if (m_currentHP <= m_maxHP - m_transformHP && !m_isTransformed)
		{
			m_isTransformed = true;
			Buff.CreateBuff(m_transformBuff, this, this);
			AudioEngine.Play(m_transformSound);
			AnimationSystem.SetParamBool(m_animator, AnimParams.damaged, val: true);
		}
	}

	protected override void EvaluateState()
	{
		UnitSystem unitSystem = UnitSystem.Get();
		// With the cake at 0 HP, reaching the rearmost slice's square ends the unit. Otherwise it
		// advances only when exactly on its destination and not picking up cake.
		if (unitSystem.m_cakeUnit.m_currentHP == 0 && unitSystem.PositionIsInSameGridSquareAsRearmostCakeSlice(GetPosition()))
		{
			AnimationSystem.SetParamBool(m_animator, AnimParams.reachedCake, val: true);
			Die();
		}
		else if (!m_pickingUpCake && FVector2.Distance(GetPosition(), m_currentDestination) == (FixedPoint)0)
		{
			AdvanceToNextWaypoint();
		}
	}

	/// <summary>
	/// Empty, so reaching the cake neither spawns a chunk nor damages it.
	/// </summary>
	protected override void SpawnCakeChunkAndDamageCake()
	{
	}

	protected override void HeadBackToSpawn()
	{
		AnimationSystem.SetParamBool(m_animator, AnimParams.reachedCake, val: true);
		// Steps the destination index back by one before dying.
		m_pathCurrentDestinationIndex--;
		Die();
	}
}
