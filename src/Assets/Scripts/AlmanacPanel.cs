/*
 * Builds an almanac screen from ordered lists of tower and creep data, keeping only the entries
 * the player has unlocked. It shows either one tower page or a spread of two creep pages. Showing
 * the panel rebuilds the unlocked lists, fills whichever view was last active and pauses the game.
 * The page buttons step through the towers first and then through the creep spreads two entries at
 * a time; stepping back from the first spread returns to the last tower. The two page indexes and
 * m_towersShowing are shared by every handler, and the Populate methods also set m_towersShowing.
 */
using System.Collections.Generic;
using UnityEngine;

public class AlmanacPanel : UIControl
{
    public UIButton m_creepListPrefab;
    /// <summary>
    /// Horizontal offset in local units between successive most-effective-against icons, so the
    /// third icon sits 140 to the right of m_creepListStartPosition.
    /// </summary>
    public int m_creepListSpacing = 70;
    /// <summary>
    /// Cap on icons built for one tower page; once the list holds this many, any remaining matching
    /// swarms are skipped.
    /// </summary>
    public int m_maxCreepsToShow = 6;

    /// <summary>
    /// Gamestring path shown instead of a number for towers whose range depends on pathing.
    /// </summary>
    public string m_variableRangeString;

    public UIButton m_previousPageButton;
    public UIButton m_nextPageButton;

    public UIControl m_towerPanel;
    public UILabel m_towerNameLabel;
    public UIImage m_towerImage;
    public UILabel m_towerDPSValueLabel;
    public UILabel m_towerRangeValueLabel;
    public UILabel m_towerPerTargetHitLabel;
    public UILabel m_towerDescriptionLabel;

    public UIImage m_towerAbilityImage;
    public UILabel m_towerAbilityDescriptionLabel;

    public UILabel m_towerUpgrade1NameLabel;
    public UIImage m_towerUpgrade1Image;
    public UILabel m_towerUpgrade1DescriptionLabel;

    public UILabel m_towerUpgrade2NameLabel;
    public UIImage m_towerUpgrade2Image;
    public UILabel m_towerUpgrade2DescriptionLabel;

    public UILabel m_mostEffectiveAgainstLabel;
    public UIImage m_mostEffectiveAgainstBacking;
    public UIControl m_creepListStartPosition;

    public UIControl m_creepPanel;
    public AlmanacCreepPage m_creepPage1;
    public AlmanacCreepPage m_creepPage2;

    /// <summary>
    /// Full ordered lists; only the unlocked entries are copied into m_towerPages and m_creepPages,
    /// and they keep this order.
    /// </summary>
    public List<TowerAlmanacData> m_towerPageOrder;
    public List<CreepAlmanacData> m_creepPageOrder;
    /// <summary>
    /// Filtered lists that the page indexes point into; they are created in Awake and rebuilt on
    /// each show.
    /// </summary>
    public List<TowerAlmanacData> m_towerPages { get; private set; }
    public List<CreepAlmanacData> m_creepPages { get; private set; }

    private int m_towerPageIndex;
    /// <summary>
    /// Index of the left-hand creep page; it moves in steps of two, for example 0, 2, 4.
    /// </summary>
    private int m_creepPageIndex;

    /// <summary>
    /// Icons created for the current tower page; they are destroyed and cleared each time a tower
    /// page is filled.
    /// </summary>
    private List<UIButton> m_towerPanelCreepList = new List<UIButton>();
    /// <summary>
    /// Not reset on hide, so reopening the panel returns to the same view unless ResetPageIndexes
    /// is called.
    /// </summary>
    private bool m_towersShowing = true;

    protected override void Awake()
    {
        base.Awake();
        m_towerPages = new List<TowerAlmanacData>();
        m_creepPages = new List<CreepAlmanacData>();
    }

    public override void OnControlShow()
    {
        // Clearing before filtering lets newly unlocked pages appear on each open without
        // duplicating earlier entries.
        m_towerPages.Clear();
        m_creepPages.Clear();

        for (int i = 0; i < m_towerPageOrder.Count; ++i)
        {
            if (PlayerProgress.TowerPageUnlocked(m_towerPageOrder[i].name))
            {
                m_towerPages.Add(m_towerPageOrder[i]);
            }
        }

        for (int i = 0; i < m_creepPageOrder.Count; ++i)
        {
            if (PlayerProgress.CreepPageUnlocked(m_creepPageOrder[i].name))
            {
                m_creepPages.Add(m_creepPageOrder[i]);
            }
        }

        if (m_towersShowing && m_towerPageIndex == 0)
        {
            m_previousPageButton.SetVisible(false);
        }

        // With 5 creep pages, index 2 is below 3 so Next stays, while index 4 reaches 3 so Next
        // hides.
        if (!m_towersShowing && m_creepPageIndex >= m_creepPages.Count - 2)
        {
            m_nextPageButton.SetVisible(false);
        }

        if (m_towersShowing)
        {
            PopulateTowerPanel();
        }
        else
        {
            PopulateCreepPanel();
        }

        PlayerProgress.IncrementAlmanacUsage();
        GameSystem.Get().SetPaused(true);
    }

    public override void OnControlHide()
    {
        // Other pause panels may still be open, so the game is unpaused only once they are all
        // closed.
        if (UISystem.Get().AllPausePanelsClosed())
        {
            GameSystem.Get().SetPaused(false);
        }
    }

    public void CloseButtonClicked()
    {
        SetVisible(false);
    }

    public void PreviousPageButtonClicked()
    {
        if (m_towersShowing)
        {
            --m_towerPageIndex;
            PopulateTowerPanel();

            if (m_towerPageIndex == 0)
            {
                m_previousPageButton.SetVisible(false);
            }
        }
        else
        {
            // From the first creep spread, Back crosses into the tower view at its last page.
            if (m_creepPageIndex == 0)
            {
                m_towersShowing = true;
                m_towerPageIndex = m_towerPages.Count - 1;
                PopulateTowerPanel();

                if (m_towerPageIndex == 0)
                {
                    m_previousPageButton.SetVisible(false);
                }
            }
            else
            {
                m_creepPageIndex -= 2;
                PopulateCreepPanel();
            }
        }
        // After moving back there is a later page again, so Next is re-shown.
        m_nextPageButton.SetVisible(true);
    }

    public void NextPageButtonClicked()
    {
        if (m_towersShowing)
        {
            // At the last tower, Next enters the creep view at its first spread.
            if (m_towerPageIndex < m_towerPages.Count - 1)
            {
                ++m_towerPageIndex;
                PopulateTowerPanel();
            }
            else
            {
                m_towersShowing = false;
                m_creepPageIndex = 0;
                PopulateCreepPanel();

                // With 2 creep pages, index 0 already meets 0, so Next hides because the single
                // spread shows both pages.
                if (m_creepPageIndex >= m_creepPages.Count - 2)
                {
                    m_nextPageButton.SetVisible(false);
                }
            }
        }
        else
        {
            m_creepPageIndex += 2;
            PopulateCreepPanel();

            if (m_creepPageIndex >= m_creepPages.Count - 2)
            {
                m_nextPageButton.SetVisible(false);
            }
        }
        m_previousPageButton.SetVisible(true);
    }

    public void TowersButtonClicked()
    {
        m_towerPageIndex = 0;
        PopulateTowerPanel();

        m_previousPageButton.SetVisible(false);
        m_nextPageButton.SetVisible(true);
    }

    public void CreepsButtonClicked()
    {
        m_creepPageIndex = 0;
        PopulateCreepPanel();

        m_previousPageButton.SetVisible(true);
        // Next appears only when there is a spread beyond the first; with 3 creep pages, 0 is
        // below 1, so Next shows.
        m_nextPageButton.SetVisible(m_creepPageIndex < m_creepPages.Count - 2);
    }

    public void JumpToTower(StructureUnit tower)
    {
        // Pages are matched by reference against the unlocked list, so a tower whose page is
        // locked leaves the panel unchanged.
        TowerAlmanacData towerData = tower.m_almanacPage;
        for (int i = 0; i < m_towerPages.Count; ++i)
        {
            if (m_towerPages[i] == towerData)
            {
                m_towersShowing = true;
                m_towerPageIndex = i;
                PopulateTowerPanel();

                m_previousPageButton.SetVisible(m_towerPageIndex != 0);

                m_nextPageButton.SetVisible(true);
            }
        }
    }

    public void JumpToCreep(EnemyUnit creep)
    {
        CreepAlmanacData creepData = creep.m_almanacPage;
        for (int i = 0; i < m_creepPages.Count; ++i)
        {
            if (m_creepPages[i] == creepData)
            {
                m_towersShowing = false;
                m_creepPageIndex = i;

                // Odd indexes round down so the spread starts on an even index; a creep at index 3
                // shows pages 2 and 3, with that creep on the right.
                if (m_creepPageIndex%2 == 1)
                {
                    --m_creepPageIndex;
                }

                PopulateCreepPanel();

                m_nextPageButton.SetVisible(true);
                if (m_creepPageIndex >= m_creepPages.Count - 2)
                {
                    m_nextPageButton.SetVisible(false);
                }

                m_previousPageButton.SetVisible(true);
            }
        }
    }

    public void PopulateTowerPanel()
    {
        m_towersShowing = true;

        // Indexes the filtered list directly, so the list must be non-empty and the index in
        // range.
        TowerAlmanacData towerData = m_towerPages[m_towerPageIndex];

        m_towerNameLabel.SetTextFromGamestringPath(towerData.m_name);
        m_towerImage.SetImage(towerData.m_image);
        m_towerPerTargetHitLabel.SetVisible(towerData.m_splashDamage);
        m_towerDescriptionLabel.SetTextFromGamestringPath(towerData.m_description);

        m_towerAbilityImage.SetImage(towerData.m_abilityImage);
        m_towerAbilityDescriptionLabel.SetTextFromGamestringPath(towerData.m_abilityDescription);

        m_towerUpgrade1NameLabel.SetTextFromGamestringPath(towerData.m_upgrade1Name);
        m_towerUpgrade1Image.SetImage(towerData.m_upgrade1Image);
        m_towerUpgrade1DescriptionLabel.SetTextFromGamestringPath(towerData.m_upgrade1Description);

        m_towerUpgrade2NameLabel.SetTextFromGamestringPath(towerData.m_upgrade2Name);
        m_towerUpgrade2Image.SetImage(towerData.m_upgrade2Image);
        m_towerUpgrade2DescriptionLabel.SetTextFromGamestringPath(towerData.m_upgrade2Description);

        // DPS is damage times attacks per second, rounded; for example, damage 12 at 1.5 attacks
        // per second gives 18.
        int dps = (FixedPoint.RoundToInt(towerData.m_tower.m_projectileProps.m_damage * towerData.m_tower.m_attacksPerSecond));
        // "N0" gives group separators and no decimals in the game's culture.
        m_towerDPSValueLabel.SetText(dps.ToString("N0", GameStrings.m_cultureInfo));

        if (towerData.m_tower.m_rangeAffectedByPathing)
        {
            m_towerRangeValueLabel.SetTextFromGamestringPath(m_variableRangeString);
        }
        else
        {
            m_towerRangeValueLabel.SetText(towerData.m_tower.m_range.ToString(GameStrings.m_cultureInfo));
        }

        // Icons from the previous tower page are destroyed first so they don't pile up across
        // pages.
        for(int i = 0; i < m_towerPanelCreepList.Count; ++i)
        {
            Destroy(m_towerPanelCreepList[i].gameObject);
        }
        m_towerPanelCreepList.Clear();

        int visibleCreepType = 0;
        for (int i = 0; i < towerData.m_mostEffectiveAgainstList.Count; ++i)
        {
            // A swarm is listed only when the almanac page of its first creep is unlocked; only
            // that creep is checked.
            if (m_creepPages.Contains(towerData.m_mostEffectiveAgainstList[i].m_creeps[0].m_almanacPage))
            {
                // The cap is checked before creating an icon, so no more than m_maxCreepsToShow
                // icons are ever built.
                if (m_towerPanelCreepList.Count >= m_maxCreepsToShow)
                {
                    break;
                }

                GameObject creepListItem = Instantiate(m_creepListPrefab.gameObject);
                // The parent is set while keeping world position, so scale and local position are
                // then set explicitly.
                creepListItem.transform.SetParent(m_towerPanel.transform, true);
                creepListItem.transform.localScale = new Vector3(1f, 1f, 1f);

                Vector2 position = m_creepListStartPosition.transform.localPosition;
                // visibleCreepType counts only the icons that were placed, so skipped locked
                // swarms leave no gaps in the row.
                position += new Vector2(m_creepListSpacing * visibleCreepType, 0f);
                creepListItem.transform.localPosition = position;

                SwarmPattern swarm = towerData.m_mostEffectiveAgainstList[i];
                SpawnPreviewWave spawnPreviewWave = creepListItem.GetComponent<SpawnPreviewWave>();
                UIButton creepButton = creepListItem.GetComponent<UIButton>();

                spawnPreviewWave.SetImage(swarm.GetPreviewImage());
                spawnPreviewWave.SetCreep(swarm.m_creeps[0]);
                spawnPreviewWave.SetCountVisible(false);

                // The swarm's own name is preferred for the tooltip, and the first creep's name is
                // used when the swarm name is empty.
                if (swarm.m_displayName != string.Empty)
                {
                    spawnPreviewWave.SetTooltip(GameStrings.String(swarm.m_displayName));
                }
                else
                {
                    spawnPreviewWave.SetTooltip(GameStrings.String(swarm.m_creeps[0].m_displayName));
                }

                ++visibleCreepType;

                m_towerPanelCreepList.Add(creepButton);
            }
        }

        // The header and its backing are hidden when no icons were placed.
        if (m_towerPanelCreepList.Count > 0)
        {
            m_mostEffectiveAgainstLabel.SetVisible(true);
            m_mostEffectiveAgainstBacking.SetVisible(true);
        }
        else
        {
            m_mostEffectiveAgainstLabel.SetVisible(false);
            m_mostEffectiveAgainstBacking.SetVisible(false);
        }

        m_creepPanel.SetVisible(false);
        m_towerPanel.SetVisible(true);
    }

    public void PopulateCreepPanel()
    {
        m_towersShowing = false;

        // Viewing a spread marks each page shown in it as viewed.
        CreepAlmanacData page1 = m_creepPages[m_creepPageIndex];
        PlayerProgress.SetCreepPageViewed(page1.name);

        CreepAlmanacData page2;
        // With an odd number of pages the last spread has only a left page, and null is passed for
        // the right page.
        if (m_creepPageIndex+1 < m_creepPages.Count)
        {
            page2 = m_creepPages[m_creepPageIndex+1];
            PlayerProgress.SetCreepPageViewed(page2.name);
        }
        else
        {
            page2 = null;
        }

        m_creepPage1.PopulateCreepPage(page1);
        m_creepPage2.PopulateCreepPage(page2);

        m_towerPanel.SetVisible(false);
        m_creepPanel.SetVisible(true);

        WorldMapPanel worldMapPanel = WorldMapPanel.Get();
        // Other visible panels that show creep types are refreshed after the viewed marks above
        // are set.
        if (worldMapPanel && worldMapPanel.m_mapNodePopupPanel.GetVisibleInHierarchy())
        {
            worldMapPanel.m_mapNodePopupPanel.UpdateCreepTypes();
        }

        if (UISystem.Get().m_spawnPreviewPanel.GetVisibleInHierarchy())
        {
            UISystem.Get().m_spawnPreviewPanel.RedrawPanel();
        }
    }

    public void ResetPageIndexes()
    {
        // Returns the panel to the first tower page on its next show.
        m_towersShowing = true;
        m_towerPageIndex = 0;
        m_creepPageIndex = 0;
    }
}
