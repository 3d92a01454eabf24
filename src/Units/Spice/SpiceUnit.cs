/*
 * Clickable spice pickup that is tinted for night and flashes from the moment it spawns. A click
 * counts it only once: the first spice ever collected hides the tutorial, the collect sound plays,
 * and then endless mode adds to the spice score while other modes grant one upgradium. The unit is
 * removed afterwards.
 */
using UnityEngine;

public class SpiceUnit : Unit
{
	public AudioData m_collectSpiceSound;

	/// <summary>
	/// Blocks a second click from counting the same spice before it is removed.
	/// </summary>
	private bool m_clicked;

	protected override void Awake()
	{
		base.Awake();

		SetTintColor(GameConstants.C_NIGHT_TINT_STRUCTURES, "NightTint");
		StartFlashing();
	}

	public override void OnClick()
	{
		if (m_clicked) 
		{
			return;
		}

		m_clicked = true;
		base.OnClick();

		if (!PlayerProgress.HasClickedOnFirstSpice())
		{
			UISystem.Get().m_resourcesPanel.HideSpiceTutorial1();
			PlayerProgress.SetClickedOnFirstSpice();
		}

		AudioEngine.Play(m_collectSpiceSound);

		if (GameSystem.Get().m_endlessMode)
		{
			ScoreSystem scoreSystem = ScoreSystem.Get();
			// In endless mode the kicker shows the score multiplier that each spice adds.
			TextKicker.Create(UISystem.Get().m_spiceTextKicker, "+" + scoreSystem.m_multiplierPerSpice + "x", transform.position);
			scoreSystem.IncrementSpiceCollected();	
		}
		else
		{
			TextKicker.Create(UISystem.Get().m_spiceTextKicker, "+1", transform.position);
			Player.Get().ModifyUpgradium(1);
			GameSystem.Get().IncrementSpiceCollected(1);
		}
		Remove(true);		
	}
}
