/*
 * Toggles game speed between 1 and m_fastSpeed and swaps the button icon and tooltip to match.
 * Each time the control is shown, its icon, tooltip and flag return to the normal state.
 */
using UnityEngine;

public class SpeedToggleButton : UIButton {
    public Sprite m_normalSpeedIcon;
    public Sprite m_fastSpeedIcon;

    public string m_normalSpeedTooltip;
    public string m_fastSpeedTooltip;

    public float m_fastSpeed = 1.5f;

    private bool m_speedUp = false;
    
    public override void OnControlShow() {
        base.OnControlShow();

        SetImage(m_normalSpeedIcon);
        SetTooltipTextFromGamestringPath(m_normalSpeedTooltip);
        m_speedUp = false;
    }

    public void Click() {
        m_speedUp = !m_speedUp;

        if (m_speedUp) {
            SetImage(m_fastSpeedIcon);
            SetTooltipTextFromGamestringPath(m_fastSpeedTooltip);
            // Showing the tooltip again makes the new text appear while the pointer is still over
            // the button.
            UISystem.Get().ShowTooltip(this);
            GameSystem.Get().SetGameSpeed(m_fastSpeed);
        } else {
            SetImage(m_normalSpeedIcon);
            SetTooltipTextFromGamestringPath(m_normalSpeedTooltip);
            UISystem.Get().ShowTooltip(this);
            GameSystem.Get().SetGameSpeed(1f);
        }
    }
}
