/*
 * List whose clicked button text is used as a level ID and loaded after the base list handling
 * runs.
 */
using UnityEngine;

public class LevelList : UIList
{
    public UILabel m_currentLevelLabel;

    public override void ListButtonClicked(string buttonText)
    {
        base.ListButtonClicked(buttonText);

        GameSystem.Get().LoadLevel(buttonText, false, true);
    }
}
