/*
 * A list row button that reports its own label text to the owning UIList set through
 * SetListControl.
 */
using UnityEngine;

public class UIListItemButton : UIButton
{
    private UIList m_listControl;

    public void SetListControl(UIList control)
    {
        m_listControl = control;
    }

    public void OnListItemClick()
    {
        m_listControl.ListButtonClicked(GetText());
    }
}
