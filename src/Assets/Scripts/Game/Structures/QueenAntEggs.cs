/*
 * Each HatchEgg call plays the hatch animation on the next egg animator in list order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class QueenAntEggs : MonoBehaviour
{
    public List<Animator> m_eggAnimators;

    private int m_eggIndex;

    public void HatchEgg()
    {
        if (m_eggIndex < m_eggAnimators.Count)
        {
            AnimationSystem.TriggerAnim(m_eggAnimators[m_eggIndex], AnimTriggers.eggHatch);
        }
        // The index keeps counting past the end of the list, so later calls trigger nothing.
        m_eggIndex += 1;
    }
}
