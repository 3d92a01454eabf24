// The start: what a player does in a level beside building and fighting (Levels.Actions.cs): wheat to harvest, a rock to chop,
// a tower's upgrades (UpgradeData and their StructureBuffs); the units are clickable (a 2D collider on their layer), as in the prefabs.
using System.Collections.Generic;
using UnityEngine;

namespace UnityPlayer
{
	public static partial class Units
	{
		// the layers as the project's tag manager names them (Layers)
		const int C_STRUCTURE_LAYER = 8;
		const int C_WALL_LAYER = 9;

		public static void RegisterActions()
		{
			PlayerLoop.SetLayerName(C_STRUCTURE_LAYER, "Structure");
			PlayerLoop.SetLayerName(C_WALL_LAYER, "Wall");
			PlayerLoop.SetLayerName(10, "PlayerClickable");
			PlayerLoop.RegisterPrefab(C_UNITS + "Wheat", Wheat);
			PlayerLoop.RegisterPrefab(C_UNITS + "BreakableRock", BreakableRock);
			ListenRadialMenu();
		}

		// A structure the player clicks: a box collider on the structure layer.
		static T Clickable<T>(T unit) where T : StructureUnit
		{
			unit.m_selectable = true;
			unit.gameObject.layer = C_STRUCTURE_LAYER;
			BoxCollider2D box = unit.gameObject.AddComponent<BoxCollider2D>();
			box.size = new Vector2(unit.m_footprint.x, unit.m_footprint.y);
			return unit;
		}

		// The command that sends a worker to harvest or chop the structure (StructureUnit.m_interactCommand).
		static Command InteractCommand(StructureUnit unit)
		{
			Command command = Child(unit, "InteractCommand").gameObject.AddComponent<Command>();
			command.m_tooltip = "";
			return command;
		}

		// Wheat: a worker harvests it for flour (gold) and is spent; the wheat is gone at night. Its sprite is on a child, hidden when harvested.
		static GameObject Wheat()
		{
			StructureUnit unit = Clickable(Structure<StructureUnit>("Wheat", 1, 1));
			unit.m_spriteRenderer = Child(unit, "Sprite").gameObject.AddComponent<SpriteRenderer>();
			unit.m_workerAttachPoint = Child(unit, "WorkerAttachPoint");
			Harvestable harvestable = unit.gameObject.AddComponent<Harvestable>();
			harvestable.m_structureUnit = unit;
			harvestable.m_harvestedSprite = Child(unit, "HarvestedSprite").gameObject.AddComponent<SpriteRenderer>();
			harvestable.m_harvestedSprite.gameObject.SetActive(false);
			harvestable.m_resourceValue = new Resources(-1, 3);
			harvestable.m_state = HarvestableStates.idle;
			unit.m_harvestableComponent = harvestable;
			unit.m_interactCommand = InteractCommand(unit);
			return unit.gameObject;
		}

		// A rock that blocks its square as its own tower mount until a worker chops it; then a tower can stand on it.
		static GameObject BreakableRock()
		{
			StructureUnit unit = Clickable(Structure<StructureUnit>("BreakableRock", 1, 1));
			unit.m_towerMount = true;
			unit.m_towerAttachPoint = Child(unit, "TowerAttachPoint", 0f, 0.25f);
			unit.m_workerAttachPoint = Child(unit, "WorkerAttachPoint");
			unit.m_unitMountedOnThisStructure = unit;
			Breakable breakable = unit.gameObject.AddComponent<Breakable>();
			breakable.m_structureUnit = unit;
			breakable.m_state = BreakableStates.idle;
			unit.m_interactCommand = InteractCommand(unit);
			return unit.gameObject;
		}

		// A tower's two upgrades, bought in turn from the radial menu: each costs a worker, gold and spice.
		static void Upgrades(StructureUnit unit, StructureBuff first, StructureBuff second)
		{
			unit.m_possibleUpgrades = new List<UpgradeData> { Upgrade(new Resources(1, 3, 1), first), Upgrade(new Resources(1, 5, 2), second) };
		}

		// An upgrade named after the buff it puts on its tower.
		static UpgradeData Upgrade(Resources cost, StructureBuff buff)
		{
			UpgradeData upgrade = ScriptableObject.CreateInstance<UpgradeData>();
			upgrade.name = buff.m_id;
			upgrade.m_id = buff.m_id;
			upgrade.m_cost = cost;
			upgrade.m_buff = buff;
			return upgrade;
		}

		// The buff an upgrade puts on its tower for good (no duration).
		static StructureBuff UpgradeBuff(string id)
		{
			return PlayerLoop.BuildAsset(() =>
			{
				StructureBuff buff = new GameObject(id).AddComponent<StructureBuff>();
				buff.m_id = id;
				return buff;
			});
		}
	}
}

namespace UnityPlayer
{
	// The radial menu's buttons call their CommandButtonClick, as the prefab's listeners set in the editor do (a listener added by code
	// is not copied with a prefab).
	public class CommandButtonListener : MonoBehaviour
	{
		void Awake()
		{
			CommandButton button = GetComponent<CommandButton>();
			button.m_buttonComponent.onClick.AddListener(button.CommandButtonClick);
		}
	}

	public static partial class Units
	{
		static void ListenRadialMenu()
		{
			RadialMenu menu = Prefabs.s_radialMenu.GetComponent<RadialMenu>();
			menu.m_commandButtonCenter.gameObject.AddComponent<CommandButtonListener>();
			menu.m_upgradeButton.gameObject.AddComponent<CommandButtonListener>();
		}
	}
}
