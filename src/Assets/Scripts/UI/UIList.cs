/*
 * Builds a list of text buttons under a content panel, one clone of m_listButton per string, each
 * pointing back to this list. A click is passed on to an enclosing BalanceTestEditorPanel, if
 * there is one.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIList : UIControl
{
    public UIListItemButton m_listButton;

    public Transform m_contentPanel;

    public void PopulateList(List<string> list)
    {
        ClearList();
        // A null list leaves the panel empty after clearing.
        if (list == null)
        {
            return;
        }
        for (int i = 0; i < list.Count; i++)
        {
            GameObject newObj = Instantiate(m_listButton.gameObject); //Instantiate Prefab
            UIListItemButton item = newObj.GetComponent<UIListItemButton>();
            item.SetText(list[i]);
            item.SetListControl(this);
            item.transform.SetParent(m_contentPanel, false);
        }
    }

    public void ClearList()
    {
        foreach (Transform child in m_contentPanel.transform)
        {
            // Unity destroys these at the end of the frame, so the old children are still present
            // while new ones are added.
            Destroy(child.gameObject);
        }
    }

    public virtual void ListButtonClicked(string buttonText)
    {
        BalanceTestEditorPanel balanceTestEditor = GetComponentInParent<BalanceTestEditorPanel>();
        if (balanceTestEditor)
        {
            balanceTestEditor.TestSelected(buttonText);
        }
    }
}
