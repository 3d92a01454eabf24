/*
 * An enemy that alternates between moving burrowed along its path and pausing on the surface.
 * Think switches state once the game loop reaches m_nextStateChangeLoop, a loop that stuns push
 * back and speed changes rescale. Each burrow jumps the worm ahead by the enter-exit distance
 * along the facing chosen when it surfaced. Die and escapes record per-night kill data.
 * EstimateFuturePosition allows for the surface pause, and StrengthRating and SpeedValue use the
 * average speed over one cycle.
 */
using ProtoClasses;
using UnityEngine;

public class Worm : EnemyUnit
{
	public WormState m_wormState;

	public FixedPoint m_moveBurrowedTime;

	public FixedPoint m_emergeTime;

	public FixedPoint m_burrowDownTime;

	public FixedPoint m_wiggleTime;

	public AnimStates m_riseAnim;

	public AnimStates m_tauntAnim;

	public AnimStates m_diveAnim;

	public Buff m_burrowBuff;

	public AudioData m_unburrowSound;

	public Transform m_enterPoint;

	public Transform m_exitPoint;

	/// <summary>
	/// Length of each burrow jump, measured once in Initialize.
	/// </summary>
	private FixedPoint m_distBetweenEnterAndExit;

	private int m_nextStateChangeLoop;

	/// <summary>
	/// Last nonzero speed factor, so the timer can be rescaled when movement resumes after a zero
	/// factor.
	/// </summary>
	private FixedPoint m_lastSpeedFactor = (FixedPoint)1;

	/// <summary>
	/// Set on surfacing and used as the jump direction when burrowing.
	/// </summary>
	private FixedPoint m_facingAngle = (FixedPoint)0;

	public override void Initialize(bool recalculatePaths = true)
	{
		base.Initialize(recalculatePaths);
		m_distBetweenEnterAndExit = FVector2.Distance((FVector2)m_enterPoint.position, (FVector2)m_exitPoint.position);
		// Fits each clip to its timing: a 2 s rise clip with an m_emergeTime of 1 plays at speed
		// 2.
		float animSpeed = AnimationSystem.GetAnimStateLength(m_animator, m_riseAnim) / (float)m_emergeTime;
		AnimationSystem.SetParamFloat(m_animator, AnimParams.worm_rise_speed, animSpeed);
		animSpeed = AnimationSystem.GetAnimStateLength(m_animator, m_diveAnim) / (float)m_burrowDownTime;
		AnimationSystem.SetParamFloat(m_animator, AnimParams.worm_dive_speed, animSpeed);
		animSpeed = AnimationSystem.GetAnimStateLength(m_animator, m_tauntAnim) / (float)m_wiggleTime;
		AnimationSystem.SetParamFloat(m_animator, AnimParams.worm_taunt_speed, animSpeed);
		// The worm starts burrowed, so the buff goes on to match InitializeProperties.
		Buff.CreateBuff(m_burrowBuff, this, this);
	}

	protected override void InitializeProperties()
	{
		m_wormState = WormState.burrowed;
		m_nextStateChangeLoop = GameSystem.Get().m_gameLoop + m_moveBurrowedTime.ToGameLoops();
		m_lastSpeedFactor = (FixedPoint)1;
		m_facingAngle = (FixedPoint)0;
		base.InitializeProperties();
	}

	public override void Think()
	{
		if (m_stunned)
		{
			// Each stunned loop delays the next change by one loop, so stun time isn't counted.
			m_nextStateChangeLoop++;
		}
		if (GameSystem.Get().m_gameLoop >= m_nextStateChangeLoop)
		{
			switch (m_wormState)
			{
			case WormState.burrowed:
				TransitionToState(WormState.unburrowed);
				break;
			case WormState.unburrowed:
				TransitionToState(WormState.burrowed);
				break;
			}
		}
		base.Think();
	}

	protected override void UpdatePosition()
	{
		if (m_wormState == WormState.burrowed)
		{
			// Only a burrowed worm moves; the distance traveled and the distance to goal both
			// track the step.
			FVector2 newPos = FVector2.MoveTowardsClamped(GetPosition(), m_currentDestination, GameConstants.C_FIXED_TIME_STEP * m_currentSpeed);
			FixedPoint distanceMoved = FVector2.Distance(GetPosition(), newPos);
			m_distanceTraveled += distanceMoved;
			m_distanceToGoal -= distanceMoved;
			SetPosition(newPos);
		}
	}

	public override void Die()
	{
		int currentDay = GameSystem.Get().m_currentDay;
		WormKillDataProto wormKillDataProto = DataCollection.WormKillDataForNight(currentDay);
		if (wormKillDataProto == null)
		{
			wormKillDataProto = new WormKillDataProto();
			wormKillDataProto.night = currentDay;
			// Adds one kill per m_spiceTransforms entry, creating tonight's record if it is
			// missing.
			wormKillDataProto.killed += m_spiceTransforms.Count;
			DataCollection.Get().wormKillData.Add(wormKillDataProto);
		}
		else
		{
			wormKillDataProto.killed += m_spiceTransforms.Count;
		}
		base.Die();
	}

	public override void UpdateCurrentSpeed()
	{
		if (m_currentSpeedFactor > (FixedPoint)0)
		{
			// Saved before the base changes the factor, so the ratio below is old over new.
			m_lastSpeedFactor = m_currentSpeedFactor;
		}
		base.UpdateCurrentSpeed();
		if (m_currentSpeedFactor > (FixedPoint)0)
		{
			int gameLoop = GameSystem.Get().m_gameLoop;
			int loopsUntilStateChange = m_nextStateChangeLoop - gameLoop;
			// Scales the loops left by old over new: 40 loops left with the factor going from 1 to
			// 0.5 gives 80. A zero new factor leaves the loop as it is.
			m_nextStateChangeLoop = gameLoop + FixedPoint.FloorToInt(m_lastSpeedFactor / m_currentSpeedFactor * (FixedPoint)loopsUntilStateChange);
		}
	}

	private void TransitionToState(WormState state)
	{
		// A zero factor counts as 1, so the divisions below stay defined.
		FixedPoint speedFactor = (m_currentSpeedFactor > (FixedPoint)0) ? m_currentSpeedFactor : (FixedPoint)1;
		switch (state)
		{
		case WormState.burrowed:
		{
			// The burrowed phase lasts m_moveBurrowedTime divided by the speed factor.
			m_nextStateChangeLoop = GameSystem.Get().m_gameLoop + FixedPoint.ToGameLoops(m_moveBurrowedTime / speedFactor);
			Buff.CreateBuff(m_burrowBuff, this, this);
			// Jumps one enter-exit distance along the facing angle, taking the next waypoint first
			// if that reaches the current destination.
			FVector2 exitPos = Util.PointOnCircle(GetPosition(), m_facingAngle, m_distBetweenEnterAndExit);
			FixedPoint distanceMoved = FVector2.Distance(GetPosition(), exitPos);
			m_distanceTraveled += distanceMoved;
			m_distanceToGoal -= distanceMoved;
			if (m_distBetweenEnterAndExit >= FVector2.Distance(GetPosition(), m_currentDestination))
			{
				AdvanceToNextWaypoint();
			}
			SetPosition(exitPos);
			// The position was set directly, so last position and transform are synced to the
			// jump.
			UpdateLastPosition();
			UnitSystem.Get().PushUnitPositionToTransform(this, (Vector2)GetPosition());
			AnimationSystem.TriggerAnim(m_animator, AnimTriggers.move);
			break;
		}
		case WormState.unburrowed:
		{
			AudioEngine.Play(m_unburrowSound);
			Buff.RemoveBuff(m_burrowBuff, this);
			// Aims one jump ahead along the path. On the last segment, with the destination closer
			// than one jump, it aims at the destination itself.
			FVector2 exitPos = ((m_pathCurrentDestinationIndex != m_pathListLength || !(FVector2.Distance(GetPosition(), m_currentDestination) < m_distBetweenEnterAndExit)) ? EstimateFuturePositionUsingDistance(m_distBetweenEnterAndExit) : m_currentDestination);
			m_facingAngle = Util.AngleBetweenPoints(GetPosition(), exitPos);
			SetFacingFromAngle(m_facingAngle);
			bool wiggle = false;
			// Wiggles when distance to goal minus the ground path distance is at most one jump
			// plus a burrowed phase's distance at tier speed. The added m_wiggleTime is not scaled
			// by speed.
			if (m_distanceToGoal - m_pathDistances[PathingType.ground] <= m_distBetweenEnterAndExit + m_moveBurrowedTime * EnemyUnit.SpeedFromTier(m_speedTier))
			{
				AnimationSystem.SetParamBool(m_animator, AnimParams.wiggle, val: true);
				wiggle = true;
			}
			// The surface pause is emerge plus burrow-down time, divided by the speed factor.
			m_nextStateChangeLoop = GameSystem.Get().m_gameLoop + FixedPoint.ToGameLoops((m_emergeTime + m_burrowDownTime) / speedFactor);
			if (wiggle)
			{
				m_nextStateChangeLoop += m_wiggleTime.ToGameLoops();
			}
			AnimationSystem.TriggerAnim(m_animator, AnimTriggers.up);
			break;
		}
		}
		m_wormState = state;
	}

	public override int StrengthRating()
	{
		FixedPoint burrowedDistance = m_moveBurrowedTime * EnemyUnit.SpeedFromTier(m_speedTier);
		// Average over a cycle: burrowed distance plus one jump, over burrowed, emerge and
		// burrow-down time. 3 s at speed 1 with a jump of 1 and 1 s of emerge plus dive gives (3 +
		// 1) / 4 = 1.
		FixedPoint averageSpeed = (burrowedDistance + FVector2.Distance((FVector2)m_enterPoint.position, (FVector2)m_exitPoint.position)) / (m_moveBurrowedTime + m_emergeTime + m_burrowDownTime);
		return FixedPoint.FloorToInt(averageSpeed * (FixedPoint)m_maxHP * m_STRFactor);
	}

	public override string SpeedValue()
	{
		FixedPoint burrowedDistance = m_moveBurrowedTime * EnemyUnit.SpeedFromTier(m_speedTier);
		// The same average speed, shown with one decimal in the game's culture.
		return ((float)((burrowedDistance + FVector2.Distance((FVector2)m_enterPoint.position, (FVector2)m_exitPoint.position)) / (m_moveBurrowedTime + m_emergeTime + m_burrowDownTime))).ToString("N1", GameStrings.m_cultureInfo);
	}

	protected override void AdvanceToNextWaypoint()
	{
		m_pathCurrentDestinationIndex++;
		// Past the last waypoint the worm escapes. An empty kill record is made for tonight if
		// missing, a tutorial may show, and the unit is removed.
		if (m_pathCurrentDestinationIndex > m_pathListLength)
		{
			int currentDay = GameSystem.Get().m_currentDay;
			WormKillDataProto wormKillDataProto = DataCollection.WormKillDataForNight(currentDay);
			if (wormKillDataProto == null)
			{
				wormKillDataProto = new WormKillDataProto();
				wormKillDataProto.night = currentDay;
				DataCollection.Get().wormKillData.Add(wormKillDataProto);
			}
			if (!PlayerProgress.HasSeenWormGotAwayTutorial() && !PlayerProgress.HasFoundFirstSpice())
			{
				UISystem.Get().m_resourcesPanel.ShowWormGotAwayTutorial();
			}
			Remove(true);
		}
		else
		{
			UpdateCurrentDestination();
		}
	}

	public override FVector2 EstimateFuturePosition(FixedPoint time)
	{
		FixedPoint timeUntilStateChange = FixedPoint.GameLoopsToTime(m_nextStateChangeLoop - GameSystem.Get().m_gameLoop);
		switch (m_wormState)
		{
		case WormState.burrowed:
			// Burrowed, it moves normally until the change, then stays where it surfaces, so the
			// estimate is capped there.
			if (time <= timeUntilStateChange)
			{
				return base.EstimateFuturePosition(time);
			}
			return base.EstimateFuturePosition(timeUntilStateChange);
		case WormState.unburrowed:
			// Surfaced, it stays put until the change, then moves for the remaining time.
			if (time <= timeUntilStateChange)
			{
				return GetPosition();
			}
			return base.EstimateFuturePosition(time - timeUntilStateChange);
		default:
			return base.EstimateFuturePosition(time);
		}
	}
}
