using UnityEngine;

//one creep page of the almanac (the creep panel shows two side by side)
public class AlmanacCreepPage : UIControl
{
	public UILabel m_creepNameLabel;
	public UIImage m_creepImage;
	public UILabel m_creepHPValueLabel;
	public UILabel m_creepSpeedValueLabel;
	public UILabel m_creepDescriptionLabel;

	//a null page (past the last unlocked creep) leaves this side empty
	public void PopulateCreepPage(CreepAlmanacData creepData)
	{
		if (creepData == null || creepData.m_creep == null)
		{
			SetVisible(false);
			return;
		}

		SetVisible(true);

		EnemyUnit creep = creepData.m_creep;

		m_creepNameLabel.SetTextFromGamestringPath(creep.m_displayName);
		m_creepImage.SetImage(creepData.m_image ? creepData.m_image : creep.CreepIcon());
		m_creepHPValueLabel.SetText(creep.m_maxHP.ToString("N0", GameStrings.m_cultureInfo));
		m_creepSpeedValueLabel.SetText(creep.SpeedValue());
		m_creepDescriptionLabel.SetTextFromGamestringPath(creep.m_description);
	}
}
