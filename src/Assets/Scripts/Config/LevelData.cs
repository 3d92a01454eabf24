using UnityEngine;

//a level as the GameSystem knows it; m_id is also the name of the level's scene
[CreateAssetMenu(menuName = "LevelData")]
public class LevelData : ScriptableObject
{
	public string m_id = string.Empty;
	public string m_displayName = string.Empty;
	public int m_versionNumber;
	public int m_layoutVersionNumber;
	public bool m_countsTowardsSpiceAchievement = true;
	public Sprite m_levelPreviewImage;
	public CreepAlmanacData m_newCreep;
}
