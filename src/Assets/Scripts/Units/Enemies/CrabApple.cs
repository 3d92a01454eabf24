/*
 * An enemy whose speed tier changes each time its HP falls to the next value in
 * m_transformHPThresholds, unless it is carrying cake. Picking up cake switches it to the cake
 * speed tier. StrengthRating weights each HP band by the speed used in that band.
 */
using UnityEngine;
using System.Collections.Generic;

public class CrabApple : EnemyUnit
{
	/// <summary>
	/// Read in order, one per transform level; m_transformSpeedTiers uses the same indexes.
	/// </summary>
	public List<int> m_transformHPThresholds;

	public EnemySpeedTiers m_initialSpeedTier;

	public EnemySpeedTiers m_cakeSpeedTier;

	public List<EnemySpeedTiers> m_transformSpeedTiers;

	public AudioData m_loseAppleSound;

	private int m_transformLevel;

	protected override void InitializeProperties()
	{
		this.m_speedTier = this.m_initialSpeedTier;
		m_transformLevel = 0;

		base.InitializeProperties();
	}

	public override void TakeDamage( int amount, Unit caster, DamageType dmgType, bool ignoreInvulnerable = false )
	{
		base.TakeDamage( amount, caster, dmgType, ignoreInvulnerable );

		// At most one level per hit. With thresholds 60 and 30, a hit from 70 to 20 only reaches
		// level 1, and level 2 waits for the next damage.
		if ( m_cakeChunks.Count == 0 && m_transformLevel < m_transformHPThresholds.Count
			&& m_currentHP <= m_transformHPThresholds[m_transformLevel] )
		{
			m_speedTier = m_transformSpeedTiers[m_transformLevel];
			UpdateCurrentSpeed();

			m_transformLevel++;
			// The bites parameter equals the number of transforms done.
			AnimationSystem.SetParamFloat( m_animator, AnimParams.bites, m_transformLevel );
			AudioEngine.Play( m_loseAppleSound );
		}
	}

	protected override void PickUpCake( CakeChunkUnit cUnit )
	{
		base.PickUpCake( cUnit );
		m_speedTier = m_cakeSpeedTier;
		UpdateCurrentSpeed();

		// The chunk sprite is hidden, and the animator shows the slice through cakeSliceType
		// instead.
		cUnit.m_spriteRenderer.enabled = false;
		AnimationSystem.SetParamFloat( m_animator, AnimParams.cakeSliceType, (float)UnitSystem.Get().m_cakeUnit.m_cakeComponent.m_crabCakeType );
	}

	public override void Deactivate()
	{
		DropCakeSlices();
		base.Deactivate();
	}

	public override void Reset()
	{
		base.Reset();
		AnimationSystem.SetParamFloat( m_animator, AnimParams.bites, 0 );
	}

	public override int StrengthRating()
	{
		// With 100 max HP and thresholds 60 and 30, this is 40 times the current tier's speed plus
		// 30 times the first transform tier's speed. HP below the last threshold is not counted,
		// and the sum is scaled by m_STRFactor and floored.
		FixedPoint retValue = (m_maxHP - m_transformHPThresholds[0]) * EnemyUnit.SpeedFromTier( this.m_speedTier );
		for ( int i = 0; i < m_transformHPThresholds.Count - 1; i++ )
		{
			retValue += (m_transformHPThresholds[i] - m_transformHPThresholds[i + 1]) * EnemyUnit.SpeedFromTier( this.m_transformSpeedTiers[i] );
		}
		
		return FixedPoint.FloorToInt( retValue * m_STRFactor );
	}
}
