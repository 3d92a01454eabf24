/*
 * A button whose on state is mirrored by the visibility of m_checkedImage; Start applies
 * m_initiallyOn after the base Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRadioButton : UIButton
{
    public UIImage m_checkedImage;

    public bool m_initiallyOn = true;
    private bool m_isOn = true;

    protected override void Start()
    {
        base.Start();
        SetChecked(m_initiallyOn);
    }

    public void SetChecked(bool check)
    {
        m_isOn = check;
        m_checkedImage.SetVisible(m_isOn);
    }

    public bool GetChecked()
    {
        return m_isOn;
    }

    public void ToggleChecked()
    {
        // Flipping also updates the image, keeping it in step with m_isOn.
        m_isOn = !m_isOn;
        m_checkedImage.SetVisible(m_isOn);
    }
}
