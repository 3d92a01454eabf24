/*
 * Shows one buildable structure's sprite, gold cost, hotkey and tooltip, and on click hands that
 * structure to the player's placement. SetStructure must run first; with no structure the button
 * hides, and UpdateEnabledState and clicks do nothing. FrameUpdate re-checks affordability on each
 * call and drives an optional ping-pong tint of the image between white and m_flashColor.
 */
using UnityEngine;

//a button of the building panel: starts the placement of the structure it shows
public class BuildingButton : UIButton
{
	public UILabel m_costLabel;
	public UILabel m_hotkeyLabel;

	public Color m_flashColor = new Color(1f, 1f, 1f, 0.5f);
	public float m_flashCycleTime = 0.25f;

	public StructureUnit m_structureUnit { get; private set; }
	public string m_hotkey { get; private set; }

	bool m_flashing = false;
	float m_flashCycleTimer;
	bool m_flashForward = true;

	public void SetStructure(StructureUnit structureUnit)
	{
		m_structureUnit = structureUnit;

		if (!m_structureUnit)
		{
			m_hotkey = string.Empty;
			SetVisible(false);
			return;
		}

		m_hotkey = m_structureUnit.m_hotkey;

		if (m_structureUnit.m_spriteRenderer)
		{
			SetImage(m_structureUnit.m_spriteRenderer.sprite);
		}

		if (m_costLabel)
		{
			m_costLabel.SetText(m_structureUnit.m_buildCost.gold);
		}

		if (m_hotkeyLabel)
		{
			m_hotkeyLabel.SetText(m_hotkey);
		}

		SetTooltipText(GameStrings.String(m_structureUnit.m_displayName));

		SetVisible(true);
		UpdateEnabledState();
	}

	public void FrameUpdate()
	{
		UpdateEnabledState(); // what the player can pay also changes with the debug setting Unlimited Resources

		if (!m_flashing || !m_imageComponent)
		{
			return;
		}

		// The timer wraps by subtracting one cycle and flips direction. With 0.25 s cycles, 0.1 s
		// into a backward half gives t = 1 - 0.4 = 0.6.
		m_flashCycleTimer += Time.deltaTime;
		if (m_flashCycleTimer > m_flashCycleTime)
		{
			m_flashCycleTimer -= m_flashCycleTime;
			m_flashForward = !m_flashForward;
		}

		float t = m_flashCycleTimer / m_flashCycleTime;
		if (!m_flashForward)
		{
			t = 1f - t;
		}

		m_imageComponent.color = Color.Lerp(Color.white, m_flashColor, t);
	}

	//enabled when the player can pay for the structure
	public void UpdateEnabledState()
	{
		if (!m_structureUnit)
		{
			return;
		}

		SetEnabled(Player.Get().HasResources(m_structureUnit.m_buildCost));
	}

	public void StartFlashing()
	{
		m_flashing = true;
		m_flashCycleTimer = 0f;
		m_flashForward = true;
	}

	public void StopFlashing()
	{
		m_flashing = false;

		// Flashing can stop mid-cycle, so the image is reset to white.
		if (m_imageComponent)
		{
			m_imageComponent.color = Color.white;
		}
	}

	public void BuildingButtonClick()
	{
		// Visibility and enabled state are re-checked, so a click on a hidden or unaffordable
		// button starts no placement.
		if (!m_structureUnit || !GetVisibleInHierarchy() || !IsEnabled())
		{
			return;
		}

		Player.Get().PlacementStart(m_structureUnit);
	}
}
