/*
 * Gets, sets and flips the isOn state of the wrapped Unity toggle.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICheckbox : UIControl
{
    public Toggle m_toggle;
    
    public void SetChecked(bool check)
    {
        m_toggle.isOn = check;
    }

    public bool GetChecked()
    {
        return m_toggle.isOn;
    }

    public void ToggleChecked()
    {
        m_toggle.isOn = !m_toggle.isOn;
    }
}
