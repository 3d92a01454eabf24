/*
 * Lets an animation event make the parent enemy spawn spice.
 */
using UnityEngine;

public class SpawnSpiceFromAnim : MonoBehaviour
{
	public void SpawnSpice()
	{
		EnemyUnit enemyUnit = GetComponentInParent<EnemyUnit>();

		if (enemyUnit)
		{
			enemyUnit.SpawnSpice();
		}
	}
}
