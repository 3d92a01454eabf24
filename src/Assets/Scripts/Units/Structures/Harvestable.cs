/*
 * Switches a harvestable structure between standing and harvested. Assigning a worker frees its
 * grid cells, swaps to the harvested sprite and shows a gain kicker. Returning to idle reverses
 * this and shows a red loss kicker. Dead counts the harvest and then removes the structure.
 */
using UnityEngine;

public class Harvestable : MonoBehaviour
{
    public SpriteRenderer m_harvestedSprite;

    public StructureUnit m_structureUnit;

    public Animator m_animator;

    public Resources m_resourceValue;

    public AudioData m_harvestSound;

    public AudioData m_unharvestSound;

    public HarvestableStates m_state;

    public void TransitionToState(HarvestableStates newState)
    {
        switch (newState)
        {
            case HarvestableStates.idle:
                // Re-registers the structure as a grid occupant with path recalculation, the
                // reverse of the clear in workerAssigned.
                Grid.Get().AddGridOccupyingUnit(m_structureUnit, true);
                AudioEngine.Play(m_unharvestSound);
                AnimationSystem.SetState(m_animator, AnimStates.breakingReverse);
                m_structureUnit.m_spriteRenderer.gameObject.SetActive(true);
                m_harvestedSprite.gameObject.SetActive(false);
                TextKicker.Create(UISystem.Get().m_flourTextKicker, "-" + m_resourceValue.gold, (Vector2)m_structureUnit.GetPosition(), Color.red);
                break;
            case HarvestableStates.workerAssigned:
                Grid.Get().ClearGridOccupyingUnit(m_structureUnit, true);
                AudioEngine.Play(m_harvestSound);
                AnimationSystem.SetState(m_animator, AnimStates.breaking);
                m_structureUnit.m_spriteRenderer.gameObject.SetActive(false);
                m_harvestedSprite.gameObject.SetActive(true);
                TextKicker.Create(UISystem.Get().m_flourTextKicker, "+" + m_resourceValue.gold, (Vector2)m_structureUnit.GetPosition());
                break;
            case HarvestableStates.dead:
                DataCollection.Get().resourceUsageData.harvestCount++;

                // Without an animator, the structure dies at once instead of after the cleanup
                // animation.
                if (m_animator)
                {
                    AnimationSystem.SetState(m_animator, AnimStates.cleanup);
                }
                else
                {
                    CleanupAnimComplete();
                }
                break;
            default:
                break;
        }

        m_state = newState;
    }

    private void CleanupAnimComplete()
    {
        m_structureUnit.Die();
    }
}
