/*
 * Rates a spawn pattern of enemy units by summing each creep's strength, scales that rating by the
 * spawn delay, and picks a preview sprite.
 */
using System.Collections.Generic;
using UnityEngine;

public class SwarmPattern : MonoBehaviour
{
    public string m_id;
    public string m_displayName = string.Empty;
    public FixedPoint m_spawnDelay = (FixedPoint)0.5f;
    public bool m_ignoreInFreeDemo;

    public List<Transform> m_swarmPoints;
    public List<EnemyUnit> m_creeps;

    public int StrengthRating()
    {
        int rating = 0;
        for (int i = 0; i < m_creeps.Count; ++i)
        {
            rating += m_creeps[i].StrengthRating();
        }
        return rating;
    }

    public int StrengthPerSecondRating()
    {
        FixedPoint delayInSec = (m_spawnDelay > (FixedPoint)0) ? m_spawnDelay : (FixedPoint)1;
        // Strength 125 with delay 0.5 gives 125/10 = 12, then 12/0.5 = 24, returned as 240; a
        // delay of zero or less counts as one second.
        FixedPoint numPerSec = (FixedPoint)(StrengthRating()/10)/delayInSec;
        return FixedPoint.FloorToInt(numPerSec)*10;
    }

    public Sprite m_debugTexture;
    public Sprite m_realPreviewImage;

    public Sprite GetPreviewImage()
    {
        // Falls back to the debug sprite when no real preview is set.
        if (m_realPreviewImage)
        {
            return m_realPreviewImage;
        }
        else
        {
            return m_debugTexture;
        }
    }
}
