/*
 * Bar of building buttons plus a separate cake button and recipe-card container. On mobile it is
 * moved to m_mobileYPosition at Start. Callers drive FrameUpdate and UpdateButtonEnabledStates,
 * which pass through to the cake button and every building button. SetAvailableStructures fills
 * buttons with structures, and books can be shown only while enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BuildingPanel : UIControl
{
	public float m_mobileYPosition;

	public UIControl m_buildingButtonsContainer;
    public UIControl m_recipeCardsContainer;
    public BuildingButton m_cakeButton;
	public List<BuildingButton> m_buildingButtons;
    /// <summary>
    /// Structure i is given to the i-th button in this list.
    /// </summary>
    public List<BuildingButton> m_buildingButtonUseOrder;

   	bool m_booksEnabled = true;

	protected override void Start()
	{
		base.Start();

		//change the position for mobile devices, since there's no mouse hover tutorials
		if(GameSystem.GetPlatformType() == PlatformType.mobile)
		{
			Vector2 anchoredPos = m_rectTransform.anchoredPosition;
			anchoredPos.y = m_mobileYPosition;
			SetAnchoredPositionRaw(anchoredPos);
		}
	}

	public void FrameUpdate()
	{
		m_cakeButton.FrameUpdate();
		for(int itB=0;itB<m_buildingButtons.Count;itB++)
		{
			m_buildingButtons[itB].FrameUpdate();
		}
	}

	public void SetCakeUnit(StructureUnit cakeUnit)
	{
		m_cakeButton.SetStructure(cakeUnit);
	}

	public void SetAvailableStructures(List<StructureUnit> structures)
	{
		// Buttons beyond the structure count receive null.
		for(int itB=0;itB<m_buildingButtonUseOrder.Count;itB++)
		{
			if(itB < structures.Count)
			{
				m_buildingButtonUseOrder[itB].SetStructure(structures[itB]);
			}
			else
			{
				m_buildingButtonUseOrder[itB].SetStructure(null);
			}
		}

		int buildingIdx = 0;
		// Then walks m_buildingButtons in their own order and reassigns structures in sequence to
		// the buttons that have one. For example, with use order B,A and two structures, B gets s0
		// and A gets s1; after this pass over A,B, A holds s0 and B holds s1.
		for(int itB=0;itB<m_buildingButtons.Count;itB++)
		{
			if(m_buildingButtons[itB].m_structureUnit != null)
			{
				m_buildingButtons[itB].SetStructure(structures[buildingIdx]);
				buildingIdx++;
			}
		}
	}

	public void SetCakeButtonVisible(bool visible)
	{
		m_cakeButton.SetVisible(visible);
	}

	public void SetBooksEnabled(bool enabled)
	{
		m_booksEnabled = enabled;
	}

	public void SetBooksVisible(bool visible)
	{
		// Requests to show are ignored while books are disabled; hiding always works.
		if(visible && !m_booksEnabled)
		{
			return;
		}

		m_recipeCardsContainer.SetVisible(visible);
	}

	public void SetBuildingButtonsVisible(bool visible)
	{
		m_buildingButtonsContainer.SetVisible(visible);
	}

	public void UpdateButtonEnabledStates()
	{
		m_cakeButton.UpdateEnabledState();
		for(int itB=0;itB<m_buildingButtons.Count;itB++)
		{
			m_buildingButtons[itB].UpdateEnabledState();
		}
	}
}
