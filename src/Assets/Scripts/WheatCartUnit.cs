/*
 * Drives a cart along a spawn point's ground waypoints from the first point to the last. There it
 * pays the current day's gold and swaps to the empty sprite, then it drives back along the same
 * points and removes itself at the start. SetPath must be called first to place the cart and pick
 * its first destination. After that, each FrameUpdate moves the cart, advances one waypoint per
 * arrival and writes its own transform.
 */
using System.Collections.Generic;
using UnityEngine;

public class WheatCartUnit : Unit
{
	public FixedPoint m_speed;
	public bool m_movingForward { get; private set; }
	public Sprite m_emptySprite;

	/// <summary>
	/// Last valid path index, that is, Count minus one.
	/// </summary>
	protected int m_pathListLength;
	protected int m_pathCurrentDestinationIndex;
	protected FVector2 m_currentDestination;
	private List<FVector2> m_pathList = new List<FVector2>();

	protected override void Awake()
	{
		base.Awake();
		m_movingForward = true;
	}

	public override void FrameUpdate()
	{
		base.FrameUpdate();

		// Arrival needs an exact match, which MoveTowardsClamped gives by landing on the
		// destination. The next waypoint is chosen before this frame's move.
		bool atDestination = (FVector2.Distance(GetPosition(), m_currentDestination) == 0);
		if (atDestination)
		{
			AdvanceToNextWaypoint();
		}

		FVector2 newPosition = FVector2.MoveTowardsClamped(GetPosition(), m_currentDestination,((FixedPoint)Time.deltaTime * m_speed));
		SetPosition(newPosition);
		UnitSystem.Get().PushUnitPositionToTransform(this, newPosition);
	}

	private void UpdateCurrentDestination()
	{
		m_currentDestination = m_pathList[m_pathCurrentDestinationIndex];
		SetFacing(Util.ClosestCardinalDirectionFromAngle(Util.AngleBetweenPoints(GetPosition(), m_currentDestination)));
	}

	private void HeadBackToSpawn()
	{
		// This guard makes the payout happen only once.
		if (!m_movingForward) { return; }
		m_movingForward = false;
		// m_currentDay is 1-based, so day 1 reads element 0.
		int amount = Level.Get().m_goldPerDay[GameSystem.Get().m_currentDay - 1];
		TextKicker.Create(UISystem.Get().m_flourTextKicker, ("+" + amount), GetPosition());
		Player.Get().ModifyGold(amount);
		m_spriteRenderer.sprite = m_emptySprite;
		// The index was pushed one past the end, so stepping back targets the last waypoint, where
		// the cart already stands; the return trip starts at the next arrival. For example, with 4
		// points the index goes 4, then 3, then 2.
		m_pathCurrentDestinationIndex--;
		UpdateCurrentDestination();
	}

	public void SetPath(SpawnPoint spawnPoint)
	{
		// Needs at least two waypoints, since index 1 becomes the first destination.
		m_pathList = Util.ComputePathList(spawnPoint.m_pathWaypoints[PathingType.ground], new FVector2(0,0));
		m_pathListLength = m_pathList.Count - 1;
		SetPosition(m_pathList[0]);
		UpdateLastPosition();
		UnitSystem.Get().PushUnitPositionToTransformWithInterpolation(this);
		m_pathCurrentDestinationIndex = 1;
		UpdateCurrentDestination();
	}

	protected void AdvanceToNextWaypoint()
	{
		if (m_movingForward)
		{
			m_pathCurrentDestinationIndex++;

			bool outOfWaypoints = (m_pathCurrentDestinationIndex > m_pathListLength);
			if (outOfWaypoints)
			{
				HeadBackToSpawn();
				return;
			}
			else
			{
				UpdateCurrentDestination();
			}
		}
		else
		{
			m_pathCurrentDestinationIndex--;

			// Stepping back past index 0 means the cart has reached the start, so it removes
			// itself.
			bool outOfWaypoints = (m_pathCurrentDestinationIndex < 0);
			if (outOfWaypoints)
			{
				Remove(false);
				return;
			}
			else
			{
				UpdateCurrentDestination();
			}
		}
	}
}
