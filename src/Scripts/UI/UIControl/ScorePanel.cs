/*
 * Writes score, score per second and the spice multiplier to labels with culture-aware thousands
 * separators.
 */
using System;
using UnityEngine;

public class ScorePanel : UIControl {
	
	public string m_perSecString;
	public string m_multiplierString;
	public UILabel m_scoreLabel;
	public UILabel m_scorePerSecondLabel;
	
	public UILabel m_spiceLabel;

	public void UpdateScore(int score, int scorePerSec, FixedPoint spiceMultiplier) {
		m_scoreLabel.SetText(score.ToString("N0", GameStrings.m_cultureInfo));
		m_scorePerSecondLabel.SetText("+" + scorePerSec.ToString("N0", GameStrings.m_cultureInfo) + GameStrings.String(m_perSecString));

		// The fixed-point multiplier is shown as a float with two decimals, for example 1.50
		// followed by the localized suffix.
		float spiceMultFloat = (float) spiceMultiplier;
		m_spiceLabel.SetText(spiceMultFloat.ToString("N2", GameStrings.m_cultureInfo) + GameStrings.String(m_multiplierString));
	}
}
