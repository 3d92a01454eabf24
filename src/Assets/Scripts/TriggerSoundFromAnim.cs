using System.Collections.Generic;
using UnityEngine;

//just catches the event from the animator and reports it to the game
public class TriggerSoundFromAnim : MonoBehaviour
{
    public List<AudioData> m_sounds;

    public void TriggerSound(int index)
	{
        //play the sound corresponding to index
        if (index >= 0 && index < m_sounds.Count)
        {
            AudioEngine.Play(m_sounds[index]);
        }
    }

    public void TriggerSpiceSound(int spiceIndex)
	{
        EnemyUnit enemyUnit = GetComponentInParent<EnemyUnit>();
        // Without an EnemyUnit parent, the event is ignored.
        if (!enemyUnit)
        {
            return;
        }
        if (spiceIndex < enemyUnit.m_spiceSpawned.Count && enemyUnit.m_spiceSpawned[spiceIndex] && enemyUnit.m_spiceSpawned[spiceIndex].m_isAlive)
        {
            // Always plays the first sound; spiceIndex only picks which spawned spice must still
            // exist and be alive.
            AudioEngine.Play(m_sounds[0]);
        }
    }
}
