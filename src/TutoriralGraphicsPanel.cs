/*
 * Holds UIImage references named as arrows, with no behaviour beyond what UIControl provides.
 */
using UnityEngine;

public class TutoriralGraphicsPanel : UIControl
{
    public UIImage m_wallArrow;
    public UIImage m_strawberryArrow;
    public UIImage m_flourCostArrow;
    public UIImage m_flourStashArrow;
    public UIImage m_upgradiumArrow;
    public UIImage m_cakeArrow;

    public UIImage m_incomingWavesArrow;
}
