/*
 * A boss head that grows a trail of CentipedeSegment units as it travels. It spawns one segment
 * each time it covers another m_distancePerSegment, up to m_currentSegmentCount, and copies its
 * shareable buffs onto each new segment. As the head's HP falls, TakeDamage lowers that count and
 * kills the newest segments. Buffs in m_buffsToShare are mirrored between the head and its
 * segments, and a segment's buff reaches the others through the head. Die only starts a delayed
 * death, which Think completes by killing every segment and then the head.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Centipede : EnemyUnit
{
	public int m_customHPPerBar;

	public int m_hpBarSegmentAmount;

	public int m_hpBarTicksPerLargeSegment;

	public int m_maxSegmentCount = 20;

	public FixedPoint m_distancePerSegment = new FixedPoint( 1f );

	public CentipedeSegment m_segmentPrefab;

	public List<Buff> m_buffsToShare;

	public FixedPoint m_upgradedDoughballKnockbackDistance;

	public int m_deathDelayLoops;

	public EnemyBuff m_deathStunBuff;

	/// <summary>
	/// Stays true until the segment target is reached; nothing sets it back, so no segments spawn
	/// after that.
	/// </summary>
	private bool m_spawning = true;

	private List<CentipedeSegment> m_segments = new List<CentipedeSegment>();

	/// <summary>
	/// Target segment count; starts at the maximum in Initialize and is only ever lowered, by
	/// TakeDamage.
	/// </summary>
	private int m_currentSegmentCount;

	private bool m_hasHitDeathState;
	private int m_deathLoop;

	private BossBarPanel m_bossBar;

	public override void Initialize( bool recalculatePaths = true )
	{
		base.Initialize( recalculatePaths );

		this.m_bossBar = UISystem.Get().m_bossBarPanel;
		this.m_bossBar.m_hpBar.m_hpPerBar = this.m_customHPPerBar;
		this.m_bossBar.m_hpBar.m_segmentAmount = this.m_hpBarSegmentAmount;
		this.m_bossBar.m_hpBar.m_ticksPerLargeSegment = this.m_hpBarTicksPerLargeSegment;
		this.m_bossBar.m_hpBar.SetMaxValue( this.m_maxHP, this.m_overlayHP );
		this.m_bossBar.m_hpBar.SetCurrentValue( this.m_maxHP );
		this.m_bossBar.m_bossNameLabel.SetTextFromGamestringPath( this.m_displayName );

		this.m_bossBar.SetVisible( true );

		this.m_currentSegmentCount = this.m_maxSegmentCount;
	}

	public override void Think()
	{
		// After m_deathDelayLoops the segments are killed from the last to the first, then the
		// head.
		if ( m_hasHitDeathState && GameSystem.Get().m_gameLoop >= m_deathLoop + m_deathDelayLoops )
		{
			for ( int i = m_segments.Count - 1; i >= 0; i-- )
			{
				m_segments[i].Die();
			}

			base.Die();
		}
		else
		{
			base.Think();

			if ( m_spawning )
			{
				if ( m_segments.Count < m_currentSegmentCount )
				{
					// One segment per Think at most: with a spacing of 1 and two segments out, the
					// third spawns once 3 has been travelled.
					if ( m_distanceTraveled >= (m_segments.Count + 1) * m_distancePerSegment )
					{
						Unit segmentUnit = UnitSystem.Get().SpawnUnit( this.m_segmentPrefab, m_spawnPoint.transform.position );
						CentipedeSegment cSegment = segmentUnit as CentipedeSegment;
						cSegment.SetPath( m_spawnPoint, new FVector2() );
						cSegment.RegisterCentipedeHead( this );
						m_segments.Add( cSegment );

						//Give the new segment each of the centipede's buffs that are in the share list.
						for ( int i = 0; i < m_buffs.Count; i++ )
						{
							if ( this.BuffIsInShareList( m_buffs[i] ) )
							{
								Buff newSegmentBuff = Buff.CreateBuff( m_buffs[i], cSegment, m_buffs[i].m_caster );
								// Copying the apply loop keeps the segment's buff timing the same
								// as the head's.
								newSegmentBuff.SetApplyLoop( m_buffs[i].m_applyGameLoop );
							}
						}

						// While this flag is true the segment's ApplyBuff returns early, so buffs
						// reaching it before this point are neither applied nor passed back to the
						// head.
						cSegment.m_beingBirthed = false;
					}
				}
				else
				{
					this.m_spawning = false;
				}
			}
		}
	}

	public override void Die()
	{
		// Repeated Die calls don't restart the delay.
		if ( !this.m_hasHitDeathState )
		{
			this.m_hasHitDeathState = true;
			this.m_deathLoop = GameSystem.Get().m_gameLoop;

			// Every current buff is removed before the death stun is added, so the stun itself is
			// not removed.
			for ( int i = m_buffs.Count - 1; i >= 0; i-- )
			{
				if ( m_buffs[i] )
				{
					m_buffs[i].Remove();
				}
			}

			Buff.CreateBuff( m_deathStunBuff, this, this );

			AnimationSystem.SetParamBool( m_animator, AnimParams.dead, true );
		}
	}

	public override void TakeDamage( int amount, Unit caster, DamageType dmgType, bool ignoreInvulnerable = false )
	{
		base.TakeDamage( amount, caster, dmgType, ignoreInvulnerable );

		//Does the head have enough health to support a new segment?
		int healthPerSegment = m_maxHP / (this.m_maxSegmentCount + 1);
		// With integer division, 2100 max HP and 20 segments gives 100 HP per segment. A hit from
		// 2100 to 1450 lowers the count from 20 to 14 in one call, since 1450 <= 1500 but not <=
		// 1400.
		while ( this.m_currentSegmentCount > 0 && m_currentHP <= this.m_currentSegmentCount * healthPerSegment )
		{
			this.m_currentSegmentCount--;
			// A segment is killed only if one already exists at the new count's index, which is
			// the last one when the list is full.
			if ( m_segments.Count > m_currentSegmentCount && m_segments.Count > 0 )
			{
				CentipedeSegment lastSegment = m_segments[m_currentSegmentCount];
				m_segments.Remove( lastSegment );
				lastSegment.Die();
			}
		}
	}

	protected override void UpdateHP()
	{
		this.m_bossBar.m_hpBar.SetCurrentValue( this.m_currentHP );

		base.UpdateHP();
	}

	public override void ApplyBuff( Buff buff )
	{
		base.ApplyBuff( buff );

		//Try to give share buffs to all segments
		if ( !this.BuffIsInShareList( buff ) )
		{
			return;
		}

		for ( int i = 0; i < this.m_segments.Count; i++ )
		{
			Buff.CreateBuff( buff, m_segments[i], buff.m_caster );
		}
	}

	/// <summary>
	/// Called by a segment that already has the buff; the originating segment is skipped so it
	/// isn't given the buff again.
	/// </summary>
	public void ApplyBuffToOtherSegments( Buff buff, CentipedeSegment originatingSegment )
	{
		if ( !this.BuffIsInShareList( buff ) )
		{
			return;
		}

		for ( int i = 0; i < this.m_segments.Count; i++ )
		{
			if ( m_segments[i] != originatingSegment )
			{
				Buff.CreateBuff( buff, m_segments[i], buff.m_caster );
			}
		}
	}

	public override void RefreshBuff( Buff buff )
	{
		base.RefreshBuff( buff );

		//Try to give share buffs to all segments
		if ( !this.BuffIsInShareList( buff ) )
		{
			return;
		}

		for ( int i = 0; i < this.m_segments.Count; i++ )
		{
			// A segment that already has the buff is refreshed; one without it gets a new copy.
			Buff existingBuff = Buff.GetUnitBuffByID( buff.m_id, m_segments[i] );
			if ( existingBuff )
			{
				existingBuff.Refresh();
			}
			else
			{
				Buff.CreateBuff( buff, m_segments[i], buff.m_caster );
			}
		}
	}

	public void RefreshBuffOnOtherSegments( Buff buff, CentipedeSegment originatingSegment )
	{
		if ( !this.BuffIsInShareList( buff ) )
		{
			return;
		}

		for ( int i = 0; i < this.m_segments.Count; i++ )
		{
			if ( m_segments[i] != originatingSegment )
			{
				Buff existingBuff = Buff.GetUnitBuffByID( buff.m_id, m_segments[i] );
				if ( existingBuff )
				{
					existingBuff.Refresh();
				}
				else
				{
					Buff.CreateBuff( buff, m_segments[i], buff.m_caster );
				}
			}
		}
	}

	/// <summary>
	/// Matches by buff id, not by instance.
	/// </summary>
	public bool BuffIsInShareList( Buff buff )
	{
		for ( int i = 0; i < this.m_buffsToShare.Count; i++ )
		{
			if ( this.m_buffsToShare[i].m_id == buff.m_id )
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Pushes the head back by the knockback distance along its path: 2 turns 10 travelled into 8,
	/// which also delays the next segment spawn in Think. Every segment is then pushed back by the
	/// same distance.
	/// </summary>
	public void UpgradedDoughballImpact()
	{
		PreviousPositionData ppData = EstimatePreviousPositionUsingDistance( m_upgradedDoughballKnockbackDistance );

		SetPosition( ppData.position );
		m_movingForward = ppData.movingForward;
		m_pathCurrentDestinationIndex = ppData.destinationIndex;
		UpdateCurrentDestination();
		m_distanceToGoal += m_upgradedDoughballKnockbackDistance;
		m_distanceTraveled -= m_upgradedDoughballKnockbackDistance;

		for ( int i = 0; i < m_segments.Count; i++ )
		{
			m_segments[i].ApplyUpgradedDoughballEffect();
		}
	}
}
