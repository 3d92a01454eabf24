using UnityEngine;

//The unit the player has selected (hovered or clicked structure), its selection visual and, for a structure, the radial menu of its commands.
public class UnitSelection : MonoBehaviour
{
	public GameObject m_selectionVisual; //shown under the selected unit

	private static UnitSelection m_instance;

	public Unit m_selectedUnit { get; private set; }

	public static UnitSelection Get()
	{
		return m_instance;
	}

	void Awake()
	{
		m_instance = this;

		if (m_selectionVisual)
		{
			m_selectionVisual.SetActive(false);
		}
	}

	//selects the unit (null to select nothing); units that are not selectable select nothing. Does nothing while unit selection is disabled (game over)
	public void SelectUnit(Unit unit)
	{
		if (!GameSystem.Get().m_unitSelectionEnabled)
		{
			return;
		}

		//a structure carrying another (a tower on its wall) selects that one, as a click on it does
		StructureUnit mount = unit as StructureUnit;
		if (mount && mount.m_unitMountedOnThisStructure && mount.m_unitMountedOnThisStructure != mount)
		{
			unit = mount.m_unitMountedOnThisStructure;
		}

		if (unit && !unit.m_selectable)
		{
			unit = null;
		}

		if (unit == m_selectedUnit)
		{
			return;
		}

		Deselect();

		if (!unit)
		{
			return;
		}

		m_selectedUnit = unit;
		unit.SetSelected(true);

		if (m_selectionVisual)
		{
			Vector3 unitPos = unit.transform.position;
			m_selectionVisual.transform.position = new Vector3(unitPos.x, unitPos.y, m_selectionVisual.transform.position.z);
			m_selectionVisual.SetActive(true);
		}

		StructureUnit structureUnit = unit as StructureUnit;
		RadialMenu radialMenu = RadialMenu.Get();
		if (structureUnit && radialMenu)
		{
			radialMenu.SetStructure(structureUnit);
		}
	}

	//deselects whatever is selected, also while unit selection is disabled (e.g. the selected unit is removed)
	public void ForceDeselect()
	{
		Deselect();
	}

	private void Deselect()
	{
		Unit oldUnit = m_selectedUnit;
		m_selectedUnit = null;

		if (oldUnit)
		{
			oldUnit.SetSelected(false);
		}

		if (m_selectionVisual)
		{
			m_selectionVisual.SetActive(false);
		}

		RadialMenu radialMenu = RadialMenu.Get();
		if (radialMenu && radialMenu.m_structure == oldUnit)
		{
			radialMenu.SetVisible(false);
		}
	}
}
