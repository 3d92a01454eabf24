/*
 * Drives a structure's break animation and sounds through idle, worker-assigned and done states.
 * It keeps the structure's m_unitMountedOnThisStructure in step: idle points it at the structure
 * itself, and breaking clears only that self-reference.
 */
using UnityEngine;

public class Breakable : MonoBehaviour
{
    public StructureUnit m_structureUnit;

    public Animator m_animator;

    public AudioData m_breakSound;

    public AudioData m_unbreakSound;

    public BreakableStates m_state;

    public void TransitionToState(BreakableStates newState)
    {
        // A request for the current state returns early, so sounds and animations are not
        // replayed.
        if (newState == m_state)
        {
            return;
        }

        switch (newState)
        {
            case BreakableStates.idle:
                AudioEngine.Play(m_unbreakSound);
                AnimationSystem.SetState(m_animator, AnimStates.breakingReverse);
                m_structureUnit.m_unitMountedOnThisStructure = m_structureUnit;
                break;
            case BreakableStates.workerAssigned:
                AudioEngine.Play(m_breakSound);
                AnimationSystem.SetState(m_animator, AnimStates.breaking);
                // Only a self-reference is cleared. A different unit mounted here stays linked.
                if (m_structureUnit.m_unitMountedOnThisStructure == m_structureUnit)
                {
                    m_structureUnit.m_unitMountedOnThisStructure = null;
                }
                break;
            case BreakableStates.done:
                // Done also makes the structure unselectable, and it sets the breaking animation
                // only if the animator is not already in it.
                m_structureUnit.m_selectable = false;
                if (m_structureUnit.m_unitMountedOnThisStructure == m_structureUnit)
                {
                    m_structureUnit.m_unitMountedOnThisStructure = null;
                }
                if (!AnimationSystem.IsAnimatorInState(m_animator, AnimStates.breaking))
                {
                    AnimationSystem.SetState(m_animator, AnimStates.breaking);
                }
                break;
            default:
                break;
        }

        m_state = newState;
    }
}
