/*
 * An enemy with three stages. Its first death turns the caterpillar into a cocoon with a buff and
 * new HP instead of killing it. Think compares the game loop against the loop the cocoon started
 * to fire the end animation and the emerge sound, then turns it into a butterfly with its own
 * speed tier. A butterfly that is still moving forward and carries no cake switches to flying
 * along a new flyer path to the cake. That path is drawn with a LineRenderer that is trimmed as
 * waypoints are reached.
 */
using UnityEngine;
using System.Collections.Generic;

public class CaterpillarButterfly : EnemyUnit
{
	public FixedPoint m_cocoonTime;

	public FixedPoint m_cocoonTransformTime;

	public FixedPoint m_butterflyEmergeSoundDelay;

	public int m_cocoonStartingHP;

	public int m_cocoonMaxHP;

	public EnemySpeedTiers m_caterpillarSpeedTier;

	public EnemySpeedTiers m_butterflySpeedTier;

	public EnemyBuff m_cocoonBuff;

	public LineRenderer m_lineRenderer;

	public AudioData m_caterpillarCocoonSound;

	public AudioData m_butterflyEmergeSound;

	public CaterpillarButterflyState m_caterpillarState { get; private set;}

	/// <summary>
	/// Game loop at which Die turned the caterpillar into a cocoon; every cocoon timing is an
	/// offset from it.
	/// </summary>
	private int m_cocoonStartLoop;

	private bool m_pathLineEnabled;

	public override void Initialize( bool recalculatePaths = true )
	{
		base.Initialize( recalculatePaths );

		m_lineRenderer.sortingLayerName = "Sprites";
	}

	protected override void InitializeProperties()
	{
		// Reset to the caterpillar state and speed tier before the base setup, so a reused unit
		// starts over as a caterpillar.
		this.m_speedTier = this.m_caterpillarSpeedTier;

		m_caterpillarState = CaterpillarButterflyState.caterpillar;

		m_cocoonStartLoop = 0;

		this.m_pathingType = PathingType.ground;

		m_pathLineEnabled = false;

		base.InitializeProperties();
	}

	public override void Think()
	{
		// The equality tests fire on one exact loop. For example, a 100-loop cocoon with a 20-loop
		// transform started at loop 500 triggers cocoonEnd at loop 580.
		if ( m_caterpillarState == CaterpillarButterflyState.cocoon && GameSystem.Get().m_gameLoop == m_cocoonTime.ToGameLoops() - m_cocoonTransformTime.ToGameLoops() + m_cocoonStartLoop )
		{
			AnimationSystem.TriggerAnim( m_animator, AnimTriggers.cocoonEnd );
		}
		else if ( m_caterpillarState == CaterpillarButterflyState.cocoon && GameSystem.Get().m_gameLoop == m_butterflyEmergeSoundDelay.ToGameLoops() + m_cocoonStartLoop)
		{
			AudioEngine.Play( m_butterflyEmergeSound );
		}
		else if ( m_caterpillarState == CaterpillarButterflyState.cocoon && GameSystem.Get().m_gameLoop >= m_cocoonTime.ToGameLoops() + m_cocoonStartLoop )
		{
			// With the same numbers, the butterfly takes over from loop 600 on.
			m_caterpillarState = CaterpillarButterflyState.butterfly;
			// Undoes the anim-speed lock set in Die.
			base.SetGlobalAnimSpeedFactorLocked( false );
			m_speedTier = m_butterflySpeedTier;
			UpdateCurrentSpeed();

			// Otherwise the butterfly keeps its ground path and only gets the new speed.
			if ( m_movingForward && m_cakeChunks.Count == 0 )
			{
				m_isFlying = true;
				m_pathingType = PathingType.flyer;

				GridCoords butterflyGridLoc = Grid.Get().GetGridCoordsFromWorldPosition( this.GetPosition() );
				StructureUnit cake = UnitSystem.Get().m_cakeUnit;
				Pathing butterflyFlightPath = new Pathing( butterflyGridLoc, cake.m_gridPosition, cake.m_footprint, PathingType.flyer );

				// The flyer path runs from the current cell to the cake's footprint, and its
				// distance is the sum of the waypoint-to-waypoint lengths.
				m_pathLists[PathingType.flyer] = Util.ComputePathList( Util.GeneratePathWaypoints( butterflyFlightPath ), new FVector2() );
				m_pathDistances[PathingType.flyer] = 0;

				for ( int i = 0; i < m_pathLists[PathingType.flyer].Count - 1; i++ )
				{
					m_pathDistances[PathingType.flyer] += FVector2.Distance( m_pathLists[PathingType.flyer][i], m_pathLists[PathingType.flyer][i + 1] );
				}

				m_distanceTraveled = 0;
				m_pathListLength = m_pathLists[PathingType.flyer].Count - 1;
				// The goal distance is the ground path distance plus the new flyer path distance.
				m_distanceToGoal = m_pathDistances[PathingType.ground] + m_pathDistances[PathingType.flyer];

				// Travel starts toward waypoint 1, not waypoint 0.
				m_pathCurrentDestinationIndex = 1;
				UpdateCurrentDestination();

				InitializePathLine();
			}
		}

		if( m_pathLineEnabled )
		{
			UpdatePathLine();
		}

		base.Think();
	}

	//go into cocoon phase instead of dying the first time
	public override void Die()
	{
		if ( this.m_caterpillarState == CaterpillarButterflyState.caterpillar )
		{
			m_caterpillarState = CaterpillarButterflyState.cocoon;
			m_cocoonStartLoop = GameSystem.Get().m_gameLoop;
			base.SetGlobalAnimSpeedFactorLocked( true );

			AnimationSystem.TriggerAnim( m_animator, AnimTriggers.cocoonStart );
			AudioEngine.Play( m_caterpillarCocoonSound );

			//Add cocoon buff
			Buff.CreateBuff( m_cocoonBuff, this, this );

			SetHP( m_cocoonStartingHP );
			SetMaxHP( m_cocoonMaxHP );
		}
		else
		{
			base.Die();
		}
	}

	public override void Reset()
	{
		base.Reset();
		m_lineRenderer.gameObject.SetActive( false );
	}

	private void InitializePathLine()
	{
		List<FVector2> waypoints = m_pathLists[PathingType.flyer];

		m_lineRenderer.positionCount = waypoints.Count;

		int cIndex = 0;
		// Written in reverse, so the cake end is position 0 and the butterfly's end is last;
		// UpdatePathLine can then drop reached points just by lowering positionCount.
		for ( int i = waypoints.Count - 1; i >= 0; i-- )
		{
			Vector3 nextPos = waypoints[i];
			nextPos.z = m_lineRenderer.transform.localPosition.z;
			m_lineRenderer.SetPosition( cIndex, nextPos );
			cIndex++;
		}

		m_lineRenderer.gameObject.SetActive( true );
		m_pathLineEnabled = true;
	}

	private void UpdatePathLine()
	{
		//If our flight's completed, turn off the line...
		if ( !m_movingForward )
		{
			m_lineRenderer.gameObject.SetActive( false );
			m_pathLineEnabled = false;
		}
		else
		{
			// The delta is the count of waypoints left. With 5 waypoints and destination 3 the
			// line shrinks toward 3 points, waypoints 4 and 3 plus the butterfly. It loses at most
			// one point per call.
			int lineUpdateDelta = this.m_pathLists[PathingType.flyer].Count - m_pathCurrentDestinationIndex;
			if ( m_lineRenderer.positionCount > lineUpdateDelta + 1 )
			{
				m_lineRenderer.positionCount--;
			}

			Vector3 nextPos = this.GetPosition();
			nextPos.z = m_lineRenderer.transform.localPosition.z;
			// The last point follows the butterfly's current position.
			m_lineRenderer.SetPosition( m_lineRenderer.positionCount - 1, nextPos );
		}
	}
}
