/*
 * Manages the cake structure's sprite and its untouched-slice count. UpdateSprite picks a sprite
 * from current HP and time of day. CakeTouched lowers the untouched count to the lowest HP
 * reached. AbsorbCakeSlicesWithinFootprint collects loose chunks lying on the footprint.
 * StructureUnit calls these from its damage and day/night handlers.
 */
using UnityEngine;
using System.Collections.Generic;

public class Cake : MonoBehaviour
{
    public Sprite m_normalSprite;

    public Sprite m_nervousSprite;

    public Sprite[] m_damageStates;

    public Sprite m_crumbsState;

    public AnimTriggers m_cakeSliceTrigger;

    public AnimCrabCakeTypes m_crabCakeType;

    public StructureUnit m_structureUnit;

    public GameObject m_bandaid;

    public int m_untouchedSlices { get; private set; }

    private void Awake()
    {
        // -1 means the count is not set yet. Start falls back to max HP only when nothing assigned
        // a value between Awake and Start.
        m_untouchedSlices = -1;
    }

    private void Start()
    {
        if (m_untouchedSlices == -1)
        {
            m_untouchedSlices = m_structureUnit.m_maxHP;
        }
        m_structureUnit.m_HPBar.SetNumberOfUntouchedSlices(m_untouchedSlices);
    }

    // Convert the cake's currentHP into an array index, for some number of states
    public static int CakeDamageStateIndex(int maxHP, int currentHP, int numStates)
    {
        // Uses integer division. With maxHP 10 and 3 states, the period is 9/3 = 3. HP 7 gives
        // (10-7-1)/3 = 0, HP 4 gives 5/3 = 1, and HP 1 gives 8/3 = 2. Min caps the index at
        // numStates - 1.
        int damageStatePeriod = Mathf.FloorToInt((maxHP - 1) / numStates);
        int stateIndex = Mathf.FloorToInt((maxHP - currentHP - 1) / damageStatePeriod);
        stateIndex = Mathf.Min(stateIndex, numStates-1);

        return stateIndex;
    }

    public void UpdateSprite()
    {
        m_bandaid.SetActive(false);
        // At full HP the sprite is normal by day and nervous at night, and the bandaid shows only
        // below the maximum victory level. HP 0 shows crumbs. Anything in between uses a damage
        // state.
        if (m_structureUnit.m_currentHP == m_structureUnit.m_maxHP)
        {
            if (GameSystem.Get().m_isDay)
            {
                m_structureUnit.m_spriteRenderer.sprite = m_normalSprite;
            }
            else
            {
                m_structureUnit.m_spriteRenderer.sprite = m_nervousSprite;
            }
            if (GameSystem.Get().m_victoryLevel < GameConstants.C_MAX_VIC_LEVEL)
            {
                m_bandaid.SetActive(true);
            }
        }
        else if (m_structureUnit.m_currentHP == 0)
        {
            m_structureUnit.m_spriteRenderer.sprite = m_crumbsState;
        }
        else
        {
            int stateIndex = CakeDamageStateIndex(m_structureUnit.m_maxHP, m_structureUnit.m_currentHP, m_damageStates.Length);
            m_structureUnit.m_spriteRenderer.sprite = m_damageStates[stateIndex];
        }
    }

    public void CakeTouched()
    {
        // Min keeps the lowest HP seen, so healing never raises the untouched count.
        m_untouchedSlices = Mathf.Min(m_untouchedSlices, m_structureUnit.m_currentHP);
        m_structureUnit.m_HPBar.SetNumberOfUntouchedSlices(m_untouchedSlices);
    }

    // debug only
    public void SetUntouchedSlices(int slices)
    {
        m_untouchedSlices = slices;
        m_structureUnit.m_HPBar.SetCurrentValue(m_structureUnit.m_currentHP);
        m_structureUnit.m_HPBar.SetNumberOfUntouchedSlices(m_untouchedSlices);
    }

    public int AbsorbCakeSlicesWithinFootprint()
    {
        UnitSystem unitSystem = UnitSystem.Get();
        FVector2 gridMin = (FVector2)m_structureUnit.m_gridPosition;
        FVector2 gridMax = (FVector2)(m_structureUnit.m_gridPosition + m_structureUnit.m_footprint);

        List<CakeChunkUnit> hitChunks = new List<CakeChunkUnit>();
        for (int i = 0; i < unitSystem.m_activeCakeChunks.Count; i++)
        {
            CakeChunkUnit chunk = unitSystem.m_activeCakeChunks[i];
            FVector2 chunkPos = chunk.GetPosition();
            // Takes only chunks that are neither carried nor claimed and lie inside the footprint
            // box. The far edge, origin + footprint, counts as inside.
            if (chunk.m_carrierUnit == null && chunk.m_claimedByWorker == null && chunkPos.x >= gridMin.x && chunkPos.x <= gridMax.x && chunkPos.y >= gridMin.y && chunkPos.y <= gridMax.y)
            {
                hitChunks.Add(chunk);
            }
        }

        // Chunks are removed only after the scan ends. Each absorbed chunk passes -1 to the cake
        // unit's TakeDamage, and the return value is the number absorbed.
        int chunksCount = hitChunks.Count;
        for (int i = 0; i < chunksCount; i++)
        {
            unitSystem.m_cakeUnit.TakeDamage(-1);
            hitChunks[i].Remove(false);
        }

        return chunksCount;
    }


    public void TransitionToDay()
    {
        UpdateSprite();
    }

    public void TransitionToNight()
    {
        UpdateSprite();
    }
}
