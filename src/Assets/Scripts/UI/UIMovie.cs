/*
 * A UI control that adds only a RawImage reference to the base control.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMovie : UIControl
{
    public RawImage m_rawImageComponent;

}
