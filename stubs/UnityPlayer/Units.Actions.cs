// The start: what a player does in a level beside building and fighting (Levels.Actions.cs): wheat to harvest, a rock to chop,
// a tower with upgrades (UpgradeData and their StructureBuffs) and a tower with a point-targeted ability (AbilCommand);
// the units are clickable (a 2D collider on their layer), as in the prefabs.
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
			PlayerLoop.RegisterPrefab(C_UNITS + "AbilityProjectile", () => NewUnit<ProjectileUnit>("AbilityProjectile", 0.125f, 0).gameObject);
			PlayerLoop.RegisterPrefab(C_UNITS + "UpgradeTower", UpgradeTower);
			PlayerLoop.RegisterPrefab(C_UNITS + "AbilityTower", AbilityTower);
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

		// A tower shooting strawberries like the strawberry tower, with an art object, animator and launch point per upgrade level.
		static StructureUnit UpgradableTower(string id, int upgradeLevels)
		{
			StructureUnit unit = Clickable(Structure<StructureUnit>(id, 1, 1));
			unit.m_buildCost = new Resources(1, 4);
			unit.m_workerAttachPoint = Child(unit, "WorkerAttachPoint");
			unit.m_structureUIPrefab = PlayerLoop.BuildAsset(() => Wiring.Fill(Wiring.Create<StructureUI>("StructureUI", null)).gameObject);
			Tower tower = AddTower(unit, 2f, 1f, "StrawberryProjectile", StrawberryProps());
			for (int level = 0; level <= upgradeLevels; level++)
			{
				Transform art = Child(unit.m_artTransform, "Level" + level);
				art.gameObject.SetActive(level == 0);
				unit.m_upgradeStateObjects.Add(art.gameObject);
				unit.m_upgradeStateAnimators.Add(art.gameObject.AddComponent<Animator>());
				unit.m_upgradeStateLaunchPoints.Add(Child(art, "LaunchPoint", 0f, 0.25f));
			}
			unit.m_animator = unit.m_upgradeStateAnimators[0];
			tower.m_launchPointTransform = unit.m_upgradeStateLaunchPoints[0];
			return unit;
		}

		static UpgradeData Upgrade(string id, Resources cost, StructureBuff buff)
		{
			UpgradeData upgrade = ScriptableObject.CreateInstance<UpgradeData>();
			upgrade.name = id;
			upgrade.m_id = id;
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

		// Two upgrades bought in turn from the radial menu, each for a worker and gold: a longer range, then faster attacks.
		static GameObject UpgradeTower()
		{
			StructureUnit unit = UpgradableTower("UpgradeTower", 2);
			StructureBuff range = UpgradeBuff("UpgradeTowerRange");
			range.m_rangeMultiplier = (FixedPoint)1.5f;
			StructureBuff speed = UpgradeBuff("UpgradeTowerSpeed");
			speed.m_attacksPerSecondMultiplier = (FixedPoint)2f;
			unit.m_possibleUpgrades = new List<UpgradeData>
			{
				Upgrade("UpgradeTowerRange", new Resources(1, 3), range),
				Upgrade("UpgradeTowerSpeed", new Resources(1, 5), speed),
			};
			return unit.gameObject;
		}

		// At night the player clicks it, then a point within its range: a worker activates it and it lobs a bomb there that
		// damages the creeps round the point and slows them for a while; then it cools down. Its upgrade halves the cooldown.
		static GameObject AbilityTower()
		{
			StructureUnit unit = UpgradableTower("AbilityTower", 1);
			AbilCommand abil = Abil(unit, TargetTypes.point, 4f, 4f);
			abil.m_projectile = Prefab<ProjectileUnit>("AbilityProjectile");
			abil.m_projectileProps = new ProjectileProps();
			abil.m_projectileProps.m_projectileType = ProjectileType.parabolic;
			abil.m_projectileProps.m_speed = (FixedPoint)12f;
			abil.m_projectileProps.m_damage = 1;
			abil.m_projectileProps.m_damageRadius = (FixedPoint)1f;
			abil.m_projectileProps.m_hitsFlying = false;
			abil.m_projectileProps.m_impactBuff = PlayerLoop.BuildAsset(() =>
			{
				EnemyBuff slow = new GameObject("AbilitySlow").AddComponent<EnemyBuff>();
				slow.m_id = "AbilitySlow";
				slow.m_duration = (FixedPoint)2f;
				slow.m_speedFactor = (FixedPoint)0.5f;
				return slow;
			});
			StructureBuff cooldown = UpgradeBuff("AbilityTowerCooldown");
			cooldown.m_abilityCooldownReduction = (FixedPoint)0.5f;
			unit.m_possibleUpgrades = new List<UpgradeData> { Upgrade("AbilityTowerCooldown", new Resources(1, 3), cooldown) };
			return unit.gameObject;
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
