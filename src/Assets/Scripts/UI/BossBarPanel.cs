/*
 * Holds references to a boss name label and an HP bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class BossBarPanel : UIControl
{
	public UILabel m_bossNameLabel;
	public HPBar m_hpBar;
}
