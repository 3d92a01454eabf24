/*
 * One row in the challenge level list. SetLevel fills its number, cake image and spice count and
 * links it to its list; a click lights its backing and reports its level to that list.
 */
using UnityEngine;

public class ChallengeLevelListButton : UIButton
{
    public UILabel m_levelNumberLabel;

    public UIImage m_victoryLevelImage;

    public UILabel m_spiceLabel;

    public UIImage m_selectedBacking;

    private ChallengeLevelList m_listControl;

    private LevelData m_level;

    public void SetLevel(LevelData level, int levelNumber, ChallengeLevelList control)
    {
        this.m_level = level;
        this.m_listControl = control;
        string id = this.m_level.m_id;
        this.m_levelNumberLabel.SetText(levelNumber);
        this.m_victoryLevelImage.SetImage(this.m_listControl.CakeImageForLevel(id));
        // Shows collected over total spice; for example, 3 of 10 gives "3/10".
        this.m_spiceLabel.SetText(PlayerProgress.GetSpiceCollectedForLevel(id) + "/" + Level.TotalSpiceInLevel(id));
    }

    public void OnListItemClick()
    {
        this.m_selectedBacking.SetVisible(true);
        this.m_listControl.ListButtonClicked(this, this.m_level);
    }
}
