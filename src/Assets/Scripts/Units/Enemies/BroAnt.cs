/*
 * A boss enemy that can pick up throwable objects near it and throw them at structures, or drink a
 * self-buff at intervals while carrying no cake. Awake gathers the throwables that exist at that
 * moment into a private list. Think is a priority chain: a throw already in progress is advanced
 * first, then a drink may start, and only otherwise does it scan the list for a throwable in
 * range. Initialize takes over the shared boss bar and UpdateHP keeps it current. When it takes
 * the cake, the cake's HP is recorded, the cake loses that much HP after the pickup delay, and on
 * death that many chunks are spawned.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class BroAnt : EnemyUnit
{
	public int m_customHPPerBar;

	public int m_hpBarSegmentAmount;

	public int m_hpBarTicksPerLargeSegment;

	public Transform m_launchPointTransform;

	public FixedPoint m_rockPickUpTime;

	public FixedPoint m_rockThrowTime;

	public FixedPoint m_throwableScanRadius;

	public ProjectileUnit m_throwProjectile;

	public ProjectileProps m_throwProjectileProps;

	public EnemyBuff m_throwSelfStun;

	public FixedPoint m_drinkTimeInterval;

	public EnemyBuff m_drinkBuff;

	/// <summary>
	/// Filled only in Awake from the units active then; a throwable is removed when its pick-up
	/// phase ends, so it can't be picked again.
	/// </summary>
	private List<BroAntThrowable> m_throwableObjectsOnMap = new List<BroAntThrowable>();

	private bool m_throwingRock;

	private RockThrowStates m_throwState;

	/// <summary>
	/// Game loop at which the pick-up began; both the pick-up and the throw deadlines are measured
	/// from it.
	/// </summary>
	private int m_throwStartLoop;

	private BroAntThrowable m_rockToThrow;

	private StructureUnit m_rockThrowTarget;

	private int m_lastDrinkLoop;

	/// <summary>
	/// Set when a drink starts; Think clears it and restores walking once the drink buff is no
	/// longer on the unit.
	/// </summary>
	private bool m_hadHealBuffPreviousLoop;

	private BossBarPanel m_bossBar;

	/// <summary>
	/// The cake's HP at pickup, captured in SpawnCakeChunkAndDamageCake; it is the damage dealt to
	/// the cake and the number of chunks spawned on death.
	/// </summary>
	private int m_cakeHPWhenPickedUp;

	protected override void Awake()
	{
		base.Awake();
		// Starting the timer here means the first drink can't happen until a full
		// m_drinkTimeInterval after Awake.
		this.m_lastDrinkLoop = GameSystem.Get().m_gameLoop;

		UnitSystem unitSystem = UnitSystem.Get();
		for (int i = 0; i < unitSystem.m_activeUnits.Count; i++)
		{
			if (unitSystem.m_activeUnits[i] is BroAntThrowable)
			{
				m_throwableObjectsOnMap.Add(unitSystem.m_activeUnits[i] as BroAntThrowable);
			}
		}
	}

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
	}

	public override void Think()
	{
		GameSystem gameSystem = GameSystem.Get();

		if ( this.m_throwingRock )
		{
			switch ( this.m_throwState )
			{
				case RockThrowStates.pickingUp:

					// The pick-up phase lasts m_rockPickUpTime; the throwable is then killed and
					// the state moves on to throwing.
					if ( gameSystem.m_gameLoop >= this.m_throwStartLoop + this.m_rockPickUpTime.ToGameLoops() )
					{
						m_throwableObjectsOnMap.Remove( m_rockToThrow );
						this.m_rockToThrow.Die();
						this.m_throwState = RockThrowStates.throwing;
					}

					break;
				case RockThrowStates.throwing:
					// The deadline is cumulative: with a 30-loop pick-up and a 20-loop throw time,
					// the projectile fires at m_throwStartLoop + 50.
					if ( gameSystem.m_gameLoop >= this.m_throwStartLoop + this.m_rockPickUpTime.ToGameLoops() + this.m_rockThrowTime.ToGameLoops() )
					{
						base.StartCoroutine( ProjectileUnit.FireAtUnit( this, m_throwProjectile, m_launchPointTransform, m_rockThrowTarget, m_throwProjectileProps, (FixedPoint)0 ) );
						// Clearing the flag and removing the self-stun hands control back to the
						// drink and scan branches on the next Think.
						this.m_throwingRock = false;
						Buff.RemoveBuff( this.m_throwSelfStun, this );

						AnimationSystem.SetParamBool( this.m_animator, AnimParams.walk, true );
					}

					break;
			}
		}
		else if ( m_cakeChunks.Count == 0 && gameSystem.m_gameLoop >= this.m_lastDrinkLoop + this.m_drinkTimeInterval.ToGameLoops() )
		{
			// Reached only when no throw is running and no cake chunk is carried; resetting the
			// timer makes the next drink a full interval after this one.
			this.m_lastDrinkLoop = gameSystem.m_gameLoop;
			Buff.CreateBuff( this.m_drinkBuff, this, this );

			AnimationSystem.SetParamBool( this.m_animator, AnimParams.drink, true );
			AnimationSystem.SetParamBool( this.m_animator, AnimParams.walk, false );
			this.m_hadHealBuffPreviousLoop = true;
		}
		else
		{
			//Check if there is a rock that is close enough to pick up. If so, start that sequence
			for ( int i = 0; i < this.m_throwableObjectsOnMap.Count; i++ )
			{
				BroAntThrowable throwable = this.m_throwableObjectsOnMap[i];

				// Range is centre-to-centre distance against the throwable's collider radius plus
				// m_throwableScanRadius.
				if ( FVector2.Distance( GetPosition(), throwable.GetPosition() ) <= throwable.m_circleCollider.m_radius + this.m_throwableScanRadius )
				{
					//Stop searching for throwables, we're picking one up.
					//This is where we calculate and store where we are going to throw that rock.
					this.m_rockThrowTarget = TargetFilters.ClosestTowerToPoint(
						TargetFilters.TargetMaximizeBuffs( UnitSystem.Get().m_activeStructureUnits, this.m_throwProjectileProps.m_impactBuff.m_id ), GetPosition() );

					// The target is picked once here, the structure closest to the ant among those
					// returned by TargetMaximizeBuffs for the impact buff's id, and reused when
					// firing. With no target, nothing starts and the scan repeats next Think.
					if ( this.m_rockThrowTarget )
					{
						this.m_throwingRock = true;
						this.m_throwStartLoop = gameSystem.m_gameLoop;
						this.m_throwState = RockThrowStates.pickingUp;
						this.m_rockToThrow = throwable;

						// The self-stun lasts the whole pick-up and throw and is removed in the
						// throwing case.
						Buff.CreateBuff( this.m_throwSelfStun, this, this );
						AnimationSystem.SetParamBool( this.m_animator, AnimParams.walk, false );
						AnimationSystem.TriggerAnim( this.m_animator, AnimTriggers.throwRock );
					}

					// The scan stops at the first throwable in range whether or not a target was
					// found.
					break;
				}
			}
		}

		// Runs after every branch, so the drink animation ends on the first Think after the buff
		// is gone.
		if ( m_hadHealBuffPreviousLoop && Buff.HasBuff( m_drinkBuff, this ) == false )
		{
			this.m_hadHealBuffPreviousLoop = false;
			AnimationSystem.SetParamBool( this.m_animator, AnimParams.drink, false );
			AnimationSystem.SetParamBool( this.m_animator, AnimParams.walk, true );
		}

		base.Think();
	}

	protected override void UpdateHP()
	{
		this.m_bossBar.m_hpBar.SetCurrentValue( m_currentHP );

		base.UpdateHP();
	}

	public override void Die()
	{
		UnitSystem us = UnitSystem.Get();

		if ( m_cakeChunks.Count > 0 )
		{
			//Release first chunk...
			m_cakeChunks[0].Remove( true );

			//Spawn chunks for each point of health he had.
			GridCoords cakeChunkSpawnGridCoords = Grid.Get().GetGridCoordsFromWorldPosition( GetPosition() );
			// One chunk per recorded HP point: a cake at 3 HP when picked up gives 3 chunks. Each
			// chunk sits at the position built from the ant's grid cell, moved by a random 0 to
			// 0.99 on each axis.
			for ( int i = 0; i < m_cakeHPWhenPickedUp; i++ )
			{
				float offsetX = UnityEngine.Random.Range( 0, 0.99f );
				float offsetY = UnityEngine.Random.Range( 0, 0.99f );

				FVector2 chunkPos = new FVector2( cakeChunkSpawnGridCoords ) + new FVector2( offsetX, offsetY );

				Unit cakeChunkUnit = us.SpawnUnit( us.m_cakeChunkPrefab, chunkPos );

				CakeChunkUnit chunk = cakeChunkUnit.GetComponent<CakeChunkUnit>();
				chunk.SetCarrierUnit( this );
				chunk.SetCarrierUnit( null );
			}
		}

		base.Die();
	}

	protected override void SpawnCakeChunkAndDamageCake()
	{
		UnitSystem us = UnitSystem.Get();

		// Captured before any damage; the cake only takes this damage later, in
		// PickUpCakeComplete.
		this.m_cakeHPWhenPickedUp = us.m_cakeUnit.m_currentHP;

		Unit cakeChunkUnit = us.SpawnUnit( us.m_cakeChunkPrefab, this.GetPosition() );

		CakeChunkUnit chunk = cakeChunkUnit.GetComponent<CakeChunkUnit>();
		// The chunk is raised by the first attach point's local height, negated.
		chunk.m_extraZOffset = this.m_cakeAttachPoints[0].localPosition.y * -1;

		//Make the chunk look like a full cake, if's a full cake.
		//Otherwise, make it look like the damage state.
		if ( this.m_cakeHPWhenPickedUp == us.m_cakeUnit.m_maxHP )
		{
			chunk.SetSprite( AnimTriggers.sliceWholeStrawberryCake0 );
		}
		else
		{
			// The damage-state index plus one picks sprite 1 to 3; any other result leaves the
			// chunk's sprite as it is.
			switch ( Cake.CakeDamageStateIndex( us.m_cakeUnit.m_maxHP, this.m_cakeHPWhenPickedUp, us.m_cakeUnit.m_cakeComponent.m_damageStates.Length ) + 1 )
			{
				case 1:
					chunk.SetSprite( AnimTriggers.sliceWholeStrawberryCake1 );
					break;
				case 2:
					chunk.SetSprite( AnimTriggers.sliceWholeStrawberryCake2 );
					break;
				case 3:
					chunk.SetSprite( AnimTriggers.sliceWholeStrawberryCake3 );
					break;
			}
		}

		//Make sure the sprite is at the normal scale...
		chunk.m_spriteRenderer.transform.localScale = new Vector3( 1f, 1f, 1f );

		// Hidden until PickUpCakeComplete shows it again after the pickup delay.
		chunk.m_spriteRenderer.enabled = false;

		PickUpCake( chunk );
	}

	protected override IEnumerator PickUpCakeComplete()
	{
		// The delay is waited in scaled seconds, not in game loops.
		yield return new WaitForSeconds( (float)this.m_cakePickupDelay );

		this.m_pickingUpCake = false;
		// The cake loses exactly the HP it had at pickup.
		UnitSystem.Get().m_cakeUnit.TakeDamage( this.m_cakeHPWhenPickedUp, this, DamageType.normal, false );
		AnimationSystem.SetParamBool( this.m_animator, AnimParams.hasCake, true );

		// Relies on PickUpCake having put this chunk at index 0.
		m_cakeChunks[0].m_spriteRenderer.enabled = true;

		HeadBackToSpawn();
	}
}
