/*
 * Makes throwable rocks flash along an attack path when asked. Start gathers every BroAntThrowable
 * among the unit system's active units. SpecialMessage first stops all of them flashing, then
 * starts the ones whose grid position matches a cell of the Pathing passed in. A stop message only
 * stops them all, and any other message is ignored.
 */
using System.Collections.Generic;
using UnityEngine;

public class Level06 : MonoBehaviour, ILevelScript {

    /// <summary>
    /// Filled only in Start, so it holds just the throwables that were active units at that moment.
    /// </summary>
    List<BroAntThrowable> m_throwableObjectsOnMap = new List<BroAntThrowable>();

    private void Start() {
        UnitSystem us = UnitSystem.Get();

        for (int i = 0; i < us.m_activeUnits.Count; i++) {
            if (us.m_activeUnits[i] is BroAntThrowable) {
                m_throwableObjectsOnMap.Add(us.m_activeUnits[i] as BroAntThrowable);
            }
        }
    }

    public void Initialize() {
    }

    public void Think() {
    }

    public void FrameUpdate() {
    }

    public void TransitionToDay() {
    }

    public void Cleanup() {
    }

    public void SpecialMessage(string msg, System.Object obj) {
        if (msg == "Level06StartFlashingRocks") {
            // Stop all previous flashing objects
            for (int i = 0; i < m_throwableObjectsOnMap.Count; i++) {
                m_throwableObjectsOnMap[i].StopFlashing();
            }
            // A null path leaves every rock stopped.
            if (obj == null)
                return;

            Pathing path = obj as Pathing;
            // Start flashing rocks on most recently marked attack path
            for (int i = 0; i < path.m_path.Count; i++) {
                // Each path cell is compared with every listed throwable, so all rocks sharing
                // that cell start flashing.
                for (int j = 0; j < m_throwableObjectsOnMap.Count; j++) {
                    if (m_throwableObjectsOnMap[j].m_gridPosition == path.m_path[i])
                        m_throwableObjectsOnMap[j].StartFlashing();
                }
            }
        }
        else if (msg == "Level06StopFlashingRocks") {
            for (int i = 0; i < m_throwableObjectsOnMap.Count; i++) {
                m_throwableObjectsOnMap[i].StopFlashing();
            }
        }
    }
}
