using UnityEngine;

//what a level unlocks, shown by the NewThingUnlockedPanel (text fields are game string paths)
[CreateAssetMenu(menuName = "UnlockData")]
public class UnlockData : ScriptableObject
{
	public string m_panelTitle = string.Empty;
	public Sprite m_image;
	public string m_name = string.Empty;
	public string m_tooltip = string.Empty;
	public string m_abilityTooltip = string.Empty;
	public TowerAlmanacData m_almanacPage;
	public bool m_showInDemoMode = false;
}
