using UnityEngine;

//a creep's almanac page; pages are unlocked and viewed by their asset name
[CreateAssetMenu(menuName = "CreepAlmanacData")]
public class CreepAlmanacData : ScriptableObject
{
	public EnemyUnit m_creep;
	public Sprite m_image;
}
