using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A chunk of cake that a unit can carry and a worker can claim. The carrier, attach point and
/// claiming worker are only changed through the setters below.
/// </summary>
public class CakeChunkUnit : Unit
{
    public Unit m_carrierUnit { get; private set; }
    public Transform m_carrierUnitAttachPoint { get; private set; }
    public Unit m_claimedByWorker { get; private set; }

    private SpawnPoint m_destinationSpawnPoint;

    protected override void Awake()
    {
        base.Awake();

        m_carrierUnit = null;
        m_claimedByWorker = null;
        SetTintColor(GameConstants.C_NIGHT_TINT_STRUCTURES, "NightTint");
    }

    /// <summary>
    /// Only an EnemyUnit carrier records a destination here. Any other carrier, or null, keeps the
    /// destination already known.
    /// </summary>
    public void SetCarrierUnit(Unit unit, Transform attachPoint = null)
    {
        m_carrierUnit = unit;
        m_carrierUnitAttachPoint = attachPoint;

        if (unit is EnemyUnit)
        {
            EnemyUnit enemyUnit = (unit as EnemyUnit);
            m_destinationSpawnPoint = enemyUnit.m_spawnPoint;
        }
    }

    public void SetSprite(AnimTriggers sliceTrigger)
    {
        AnimationSystem.TriggerAnim(m_animator, sliceTrigger);
    }

    public void SetClaimedByWorker(Unit worker)
    {
        m_claimedByWorker = worker;
    }

    /// <summary>
    /// Finds the destination lazily and caches it, so the path scan runs at most until a match is
    /// found. The first spawn point, in level order, whose ground path passes through the chunk's
    /// current cell wins. Returns null if no path crosses that cell.
    /// </summary>
    public SpawnPoint GetDestinationSpawnPoint()
    {
        Level level = Level.Get();
        Grid grid = Grid.Get();
        // If we don't know it yet...
        if (m_destinationSpawnPoint == false)
        {
            GridCoords myPos = grid.GetGridCoordsFromWorldPosition(GetPosition());
            // Go through all of the spawn points
            for (int i = 0; i < level.m_spawnPoints.Count; ++i)
            {
                SpawnPoint spawn = level.m_spawnPoints[i];
                // And go through the ENTIRE path
                List<GridCoords> path = spawn.GetPath(PathingType.ground).m_path;
                for (int j = 0; j < path.Count; ++j)
                {
                    // if we find any cell that has our coords in it - They are both on that path. Only expensive once, and only does the lookup once.
                    if (path[j] == myPos)
                    {
                        m_destinationSpawnPoint = spawn;
                        break;
                    }
                }
                // The inner break only leaves the path loop; this one stops the search over
                // further spawn points.
                if (m_destinationSpawnPoint)
                {
                    break;
                }
            }
        }
        if (m_destinationSpawnPoint == null)
        {
            print("ERROR Could not get destination spawn point for cake chunk.  This is really bad.");
        }
        return m_destinationSpawnPoint;
    }
}
