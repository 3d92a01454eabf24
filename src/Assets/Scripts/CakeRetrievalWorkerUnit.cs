/*
 * Drives a worker that walks a waypoint path out to its target cake chunk, picks the chunk up and
 * walks the same path back with the chunk following it. SetTargetCakeChunk must run before the
 * first FrameUpdate: it claims the chunk and builds the path from the chunk's spawn point ground
 * waypoints in reverse. On each exact arrival, FrameUpdate steps a path index forward or backward,
 * turning around at the far end or on pickup. When the index drops below zero, it credits the
 * worker back to the player and removes the worker, along with any carried chunk.
 */
using System.Collections.Generic;
using UnityEngine;

public class CakeRetrievalWorkerUnit : Unit
{
    public FixedPoint m_speed;
    public AudioData m_carrySound;
    public float m_soundTriggerDelay;

    /// <summary>
    /// Index of the last path point; stepping past it turns the worker around.
    /// </summary>
    private int m_pathListLength;
    private int m_pathCurrentDestinationIndex;
    private List<FVector2> m_pathList = new List<FVector2>();
    private FVector2 m_currentDestination;
    private bool m_movingForward = true;
    private CakeChunkUnit m_carriedCakeChunk;
    private CakeChunkUnit m_targetCakeChunk;
    private GridCoords m_lastGridSquare;
    private float m_lastSoundTime;

    public override void FrameUpdate()
    {
        base.FrameUpdate();

        if (GameSystem.Get().GetPaused())
        {
            return;
        }

        UnitSystem unitSystem = UnitSystem.Get();
        Grid grid = Grid.Get();
        GridCoords currentGridPosition = grid.GetGridCoordsFromWorldPosition(GetPosition());
        // Box spanning this frame's and last frame's grid squares, widened by one on the far side,
        // so a chunk passed over between frames is still picked up.
        GridCoords bbTopLeft = new GridCoords(Mathf.Min(currentGridPosition.x, m_lastGridSquare.x), Mathf.Min(currentGridPosition.y, m_lastGridSquare.y));
        GridCoords bbBottomRight = new GridCoords(Mathf.Max(currentGridPosition.x, m_lastGridSquare.x) + 1, Mathf.Max(currentGridPosition.y, m_lastGridSquare.y) + 1);

        FVector2 cakePosition = m_targetCakeChunk.GetPosition();
        if (!m_carriedCakeChunk && cakePosition.x >= bbTopLeft.x && cakePosition.x <= bbBottomRight.x && cakePosition.y >= bbTopLeft.y && cakePosition.y <= bbBottomRight.y)
        {
            PickUpCake(m_targetCakeChunk);
        }

        // Arrival needs an exact match, after which the index steps one point in the current
        // direction.
        bool arrivedAtDestination = FVector2.Distance(GetPosition(), m_currentDestination) == (FixedPoint)0;
        if (arrivedAtDestination)
        {
            if (m_movingForward)
            {
                m_pathCurrentDestinationIndex++;
            }
            else
            {
                m_pathCurrentDestinationIndex--;
            }
        }

        // Example with four points (length 3): the index runs 1, 2, 3, then 4 turns the worker
        // back to 3, then 2, 1, 0, and -1 ends the trip.
        if (m_pathCurrentDestinationIndex > m_pathListLength)
        {
            //If we go past the end of the list after reaching the cake without a chunk, head back
            HeadBackToSpawn();
        }

        if (m_pathCurrentDestinationIndex < 0)
        {
            //If we go past the end of the list carrying a cake chunk, arrive at the spawn point
            ArriveAtCake();
        }
        else if (arrivedAtDestination)
        {
            UpdateCurrentDestination();
        }

        m_lastGridSquare = currentGridPosition;

        FVector2 newTransformPosition = FVector2.MoveTowardsClamped(GetPosition(), m_currentDestination, (FixedPoint)Time.deltaTime * m_speed);
        SetPosition(newTransformPosition);
        unitSystem.PushUnitPositionToTransform(this, (Vector2)newTransformPosition);

        // Repeats the carry sound at most once per m_soundTriggerDelay seconds.
        if (Time.time >= m_lastSoundTime + m_soundTriggerDelay)
        {
            AudioEngine.Play(m_carrySound);
            m_lastSoundTime = Time.time;
        }

        if (m_carriedCakeChunk)
        {
            m_carriedCakeChunk.SetPosition(newTransformPosition);
        }
    }

    private void UpdateCurrentDestination()
    {
        m_currentDestination = m_pathList[m_pathCurrentDestinationIndex];
        SetFacing(Util.ClosestCardinalDirectionFromAngle(Util.AngleBetweenPoints(GetPosition(), m_currentDestination)));
    }

    private void HeadBackToSpawn()
    {
        // Prevents turning twice, such as a pickup after the worker is already heading back.
        if (!m_movingForward)
        {
            return;
        }

        m_movingForward = false;
        m_pathCurrentDestinationIndex--;
        UpdateCurrentDestination();
    }

    private void PickUpCake(CakeChunkUnit cUnit)
    {
        cUnit.SetCarrierUnit(this, NextCakeAttachPoint());
        m_carriedCakeChunk = cUnit;
        HeadBackToSpawn();
    }

    private void ArriveAtCake()
    {
        if (m_carriedCakeChunk)
        {
            m_carriedCakeChunk.Remove(false);
            UnitSystem.Get().m_cakeUnit.TakeDamage(-1);
        }

        // The worker goes back into the player's count whether or not it carried a chunk.
        Player.Get().ModifyWorkers(1);

        //Die
        Remove(false);
    }

    private void SetPath(List<GridCoords> pathWaypoints, FVector2 offset)
    {
        m_pathList = Util.ComputePathList(pathWaypoints, offset);
        // Stores the last valid index, not the count.
        m_pathListLength = m_pathList.Count - 1;
        m_lastGridSquare = pathWaypoints[0];
        SetPosition(m_pathList[0]);
        UpdateLastPosition();
        UnitSystem.Get().PushUnitPositionToTransform(this, (Vector2)GetPosition());
        // Starts at point 0 heading to point 1, so the path list needs at least two points.
        m_pathCurrentDestinationIndex = 1;
        UpdateCurrentDestination();
    }

    public void SetTargetCakeChunk(CakeChunkUnit ccUnit)
    {
        m_targetCakeChunk = ccUnit;
        ccUnit.SetClaimedByWorker(this);

        List<GridCoords> pathWaypoints = new List<GridCoords>();
        // Reverses the spawn point's ground waypoints so the walk starts at their last entry.
        for (int i = ccUnit.GetDestinationSpawnPoint().m_pathWaypoints[PathingType.ground].Count - 1; i >= 0; i--)
        {
            pathWaypoints.Add(ccUnit.GetDestinationSpawnPoint().m_pathWaypoints[PathingType.ground][i]);
        }

        SetPath(pathWaypoints, new FVector2(0, 0));
    }
}
