/*
 * One body piece of the centipede. It sends all damage to the head instead of taking it itself,
 * and passes shareable buffs to the head and on to the other segments. A knockback hit on a
 * segment is handled by the head, which moves the head and every segment back.
 */
using UnityEngine;

public class CentipedeSegment : EnemyUnit
{
	/// <summary>
	/// Set by RegisterCentipedeHead. TakeDamage checks it for null, but the buff and knockback
	/// methods use it directly, so it must be set before those run.
	/// </summary>
	private Centipede m_centipedeHead;

	/// <summary>
	/// True from spawn until the head has copied its buffs onto the new segment.
	/// </summary>
	public bool m_beingBirthed = true;

	public override void TakeDamage( int amount, Unit caster, DamageType dmgType, bool ignoreInvulnerable = false )
	{
		// The segment's own HP is never changed; damage reaches the head or is dropped.
		if ( m_centipedeHead )
		{
			m_centipedeHead.TakeDamage( amount, caster, dmgType, ignoreInvulnerable );
		}
	}

	public void RegisterCentipedeHead( Centipede head )
	{
		m_centipedeHead = head;
	}

	public override void ApplyBuff( Buff buff )
	{
		if ( m_beingBirthed )
		{
			return;
		}

		base.ApplyBuff( buff );

		if ( !m_centipedeHead.BuffIsInShareList( buff ) )
		{
			return;
		}

		// Gives the buff to the head, then to every segment but this one.
		Buff.CreateBuff( buff, m_centipedeHead, buff.m_caster );
		m_centipedeHead.ApplyBuffToOtherSegments( buff, this );
	}

	public override void RefreshBuff( Buff buff )
	{
		base.RefreshBuff( buff );

		//Try to give this buff to the head so that all body segments get it
		if ( !m_centipedeHead.BuffIsInShareList( buff ) )
		{
			return;
		}

		Buff existingBuff = Buff.GetUnitBuffByID( buff.m_id, m_centipedeHead );
		if ( existingBuff )
		{
			existingBuff.Refresh();
		}
		else
		{
			Buff.CreateBuff( buff, m_centipedeHead, buff.m_caster );
		}
		m_centipedeHead.RefreshBuffOnOtherSegments( buff, this );
	}

	public void InitializeRespawnSegment( CentipedeSegment caboose, FixedPoint distancePerSegment )
	{
		// Places this segment one spacing behind the caboose: with 12 travelled and a spacing of 1
		// it starts at 11.
		m_distanceToGoal = caboose.m_distanceToGoal + distancePerSegment;
		m_distanceTraveled = caboose.m_distanceTraveled - distancePerSegment;
		this.m_pathCurrentDestinationIndex = caboose.m_pathCurrentDestinationIndex;
		this.UpdateCurrentDestination();
	}

	public void UpgradedDoughballImpact()
	{
		m_centipedeHead.UpgradedDoughballImpact();
	}

	public void ApplyUpgradedDoughballEffect()
	{
		// The knockback distance is read from the head so that all pieces move back by the same
		// amount.
		PreviousPositionData ppData = EstimatePreviousPositionUsingDistance( m_centipedeHead.m_upgradedDoughballKnockbackDistance );

		SetPosition( ppData.position );
		m_movingForward = ppData.movingForward;
		m_pathCurrentDestinationIndex = ppData.destinationIndex;
		UpdateCurrentDestination();
		m_distanceToGoal += m_centipedeHead.m_upgradedDoughballKnockbackDistance;
		m_distanceTraveled -= m_centipedeHead.m_upgradedDoughballKnockbackDistance;
	}
}
