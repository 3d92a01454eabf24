using System.Collections.Generic;
using UnityEngine;

//a tower's almanac page; pages are unlocked by their asset name (text fields are game string paths)
[CreateAssetMenu(menuName = "TowerAlmanacData")]
public class TowerAlmanacData : ScriptableObject
{
	public Tower m_tower;
	public string m_name = string.Empty;
	public Sprite m_image;
	public string m_description = string.Empty;
	public bool m_splashDamage = false;

	public Sprite m_abilityImage;
	public string m_abilityDescription = string.Empty;

	public string m_upgrade1Name = string.Empty;
	public Sprite m_upgrade1Image;
	public string m_upgrade1Description = string.Empty;

	public string m_upgrade2Name = string.Empty;
	public Sprite m_upgrade2Image;
	public string m_upgrade2Description = string.Empty;

	public List<SwarmPattern> m_mostEffectiveAgainstList = new List<SwarmPattern>();
}
