/*
 * A ground enemy that jumps over cells where ground pathing isn't allowed. Think moves it through
 * the states moving, jumpPrep, jumping and jumpLand, then back to moving, but only while it isn't
 * stunned. UpdatePosition moves it only while moving or jumping, so it stands still while
 * preparing and landing. The prep and landing timers count down by the current speed factor, so
 * slowing it makes them last longer.
 */
using UnityEngine;

public class Grasshopper : EnemyUnit
{
	public FixedPoint m_jumpPrepTime = new FixedPoint( 1.5f );

	public FixedPoint m_minJumpTime = new FixedPoint( 0.25f );

	public FixedPoint m_jumpLandTime = new FixedPoint( 0.25f );

	public int m_loopsToWaitBeforeLanding = 1;

	public AudioData m_jumpSound;

	private GrasshopperState m_grasshopperState;

	/// <summary>
	/// Counted in loops, as a FixedPoint, because each Think takes off a fractional speed factor.
	/// </summary>
	private FixedPoint m_jumpPrepLoopsRemaining;

	/// <summary>
	/// Before this loop, landing can't begin counting down.
	/// </summary>
	private int m_minJumpTimeDoneLoop;

	private FixedPoint m_jumpLandLoopsRemaining;

	private int m_remainingLoopsBeforeLanding;
	
	protected override void InitializeProperties()
	{
		this.m_grasshopperState = GrasshopperState.moving;

		base.InitializeProperties();
	}

	public override void Think()
	{
		Grid grid = Grid.Get();

		if( !m_stunned )
		{
			switch( this.m_grasshopperState )
			{
				case GrasshopperState.moving:
					if( grid.GridCoordsValid( grid.GetGridCoordsFromWorldPosition( this.GetPosition() ) ) )
					{
						// Predicts one fixed time step ahead toward the current destination.
						FVector2 predictedPos = FVector2.MoveTowardsClamped( this.GetPosition(), m_currentDestination, GameConstants.C_FIXED_TIME_STEP * m_currentSpeed );
						GridCoords predictedGridCoords = grid.GetGridCoordsFromWorldPosition( predictedPos );
						// A jump starts only if the predicted cell is on the grid and forbids
						// ground pathing; a prediction off the grid does nothing.
						if( grid.GridCoordsValid( predictedGridCoords ) && !grid.GroundPathingAllowed( predictedGridCoords ) )
						{
							TransitionToGrasshopperState( GrasshopperState.jumpPrep );
						}
					}
					break;
				case GrasshopperState.jumpPrep:
					// With 90 loops to count down and a speed factor of 0.5, the prep takes 180
					// loops.
					this.m_jumpPrepLoopsRemaining -= this.m_currentSpeedFactor;

					if( this.m_jumpPrepLoopsRemaining <= 0 )
					{
						TransitionToGrasshopperState( GrasshopperState.jumping );
					}
					break;
				case GrasshopperState.jumping:
					// Landing needs the minimum jump time and m_loopsToWaitBeforeLanding Thinks
					// over walkable ground. With the default of 1, one such loop drops the count
					// to 0 and the next Think lands.
					if( this.m_remainingLoopsBeforeLanding <= 0 )
					{
						TransitionToGrasshopperState( GrasshopperState.jumpLand );
					}
					else if( GameSystem.Get().m_gameLoop >= this.m_minJumpTimeDoneLoop 
						&& grid.GroundPathingAllowed( grid.GetGridCoordsFromWorldPosition( this.GetPosition() ) ) )
					{
						this.m_remainingLoopsBeforeLanding--;
					}
					break;
				case GrasshopperState.jumpLand:
					this.m_jumpLandLoopsRemaining -= this.m_currentSpeedFactor;

					if( this.m_jumpLandLoopsRemaining <= 0 )
					{
						TransitionToGrasshopperState( GrasshopperState.moving );
					}
					break;
			}
		}
		base.Think();
	}

	protected override void UpdatePosition()
	{
		// No movement in jumpPrep or jumpLand.
		switch ( m_grasshopperState )
		{
			case GrasshopperState.moving:
				base.UpdatePosition();
				break;
			case GrasshopperState.jumping:
				base.UpdatePosition();
				break;
		}
	}

	private void TransitionToGrasshopperState( GrasshopperState state )
	{
		switch( state )
		{
			case GrasshopperState.moving:
				m_isFlying = false;
				break;
			case GrasshopperState.jumpPrep:
				this.m_jumpPrepLoopsRemaining = m_jumpPrepTime * GameConstants.C_GAME_LOOPS_PER_SECOND;
				AnimationSystem.TriggerAnim( m_animator, AnimTriggers.jumpStart );
				break;
			case GrasshopperState.jumping:
				m_isFlying = true;
				this.m_minJumpTimeDoneLoop = GameSystem.Get().m_gameLoop + m_minJumpTime.ToGameLoops();
				this.m_remainingLoopsBeforeLanding = m_loopsToWaitBeforeLanding;
				AnimationSystem.TriggerAnim( m_animator, AnimTriggers.jumpExecute );
				AudioEngine.Play( m_jumpSound );
				break;
			case GrasshopperState.jumpLand:
				this.m_jumpLandLoopsRemaining = m_jumpLandTime * GameConstants.C_GAME_LOOPS_PER_SECOND;
				AnimationSystem.TriggerAnim( m_animator, AnimTriggers.jumpEnd );
				break;
		}

		// The state is stored only after its timers are set up.
		this.m_grasshopperState = state;
	}
}
