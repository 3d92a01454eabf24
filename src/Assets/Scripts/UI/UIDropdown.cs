/*
 * Wraps a Unity dropdown. It fills the options from strings in list order and selects by index or
 * by text, writing the caption directly so it matches the selection.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIDropdown : UIControl
{
    public Dropdown m_dropdown;

    public void SetList(List<string> list)
    {
        m_dropdown.options.Clear();

        for (int i = 0; i < list.Count; i++)
        {
            Dropdown.OptionData newData = new Dropdown.OptionData();
            newData.text = list[i];
            m_dropdown.options.Add(newData);
        }
    }

    public void ClearList()
    {
        m_dropdown.options.Clear();
    }

    public void SelectItem(int index)
    {
        // Indexes out of range are ignored, and so is any index when the list is empty.
        if (index < 0 || index >= m_dropdown.options.Count)
        {
            return;
        }
        m_dropdown.value = index;
        m_dropdown.captionText.text = m_dropdown.options[index].text;
    }

    public void SelectItem(string text)
    {
        for (int i = 0; i < m_dropdown.options.Count; i++)
        {
            // The first option with matching text wins; if none matches, the selection is
            // unchanged.
            if (m_dropdown.options[i].text == text)
            {
                m_dropdown.value = i;
                m_dropdown.captionText.text = text;
                break;
            }
        }
    }

    public int CurrentSelectionIndex()
    {
        return m_dropdown.value;
    }

    public string CurrentSelectionText()
    {
        return m_dropdown.options[m_dropdown.value].text;
    }

    /// <summary>
    /// Empty hook for subclasses.
    /// </summary>
    public virtual void DropdownValueChanged(int newValue)
    {
    }
}
