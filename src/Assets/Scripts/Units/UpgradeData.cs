using UnityEngine;

//an upgrade of a structure: what it costs and the buff it puts on the structure
[CreateAssetMenu(menuName = "UpgradeData")]
public class UpgradeData : ScriptableObject
{
	public string m_id = string.Empty;
	/// <summary>
	/// Each asset gets its own Resources instance rather than a shared one.
	/// </summary>
	public Resources m_cost = new Resources();
	public StructureBuff m_buff;
}
