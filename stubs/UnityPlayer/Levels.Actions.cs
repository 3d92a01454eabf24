// The start: Level03, a level with the other things a player does (Units.Actions.cs): wheat to harvest, rocks to chop,
// and the watermelon, cleaver and rolling pin in the building panel beside the wall and the strawberry tower.
using System.Collections.Generic;
using UnityEngine;

namespace UnityPlayer
{
	public static partial class Levels
	{
		public const string C_ACTIONS_LEVEL = "Level03";

		public static LevelData RegisterActions()
		{
			return NewLevel(C_ACTIONS_LEVEL, BuildActionsLevel);
		}

		// The HUD's speed toggle (shown at night) calls its Click, as its listener set in the scene does; the time rewinder shown, with its tooltips;
		// the resources panel's egg birds.
		static void WireActionsHud(UISystem ui)
		{
			SpeedToggleButton speed = ui.m_speedToggleButton;
			speed.m_normalSpeedTooltip = "UI/SpeedToggleButton/Normal";
			speed.m_fastSpeedTooltip = "UI/SpeedToggleButton/Fast";
			speed.m_buttonComponent.onClick.AddListener(speed.Click);
			// the rewinder is part of the HUD, shown (only the tutorial hides it a while); the level's days enable it
			ui.m_timeRewinderButton.m_visible = true;
			ui.m_timeRewinderDayTooltip = "UI/TimeRewinderButton/Day";
			ui.m_timeRewinderNightTooltip = "UI/TimeRewinderButton/Night";
			// the resources panel is part of the HUD, shown: its carton holds six egg birds; an egg bird that activated an ability rests 2 seconds
			ResourcesPanel resources = ui.m_resourcesPanel;
			resources.m_visible = true;
			resources.m_eggbirdRestTime = (FixedPoint)2f;
			// the flour's tooltip, with the flour the next day brings
			resources.m_flourTooltip = "UI/ResourcesPanel/Flour";
			resources.m_flourTomorrowString = "UI/ResourcesPanel/FlourTomorrow";
			resources.m_cartonEggbirdPrefab = PlayerLoop.BuildAsset(() => Wiring.Fill(Wiring.Create<UIImage>("CartonEggbird", null)).gameObject);
			resources.m_floatingEggbirdPrefab = PlayerLoop.BuildAsset(() => Wiring.Fill(Wiring.Create<UIImage>("FloatingEggbird", null)).gameObject);
			for (int i = 0; i < 6; i++)
			{
				resources.m_eggAttachPoints.Add(Wiring.Create<Transform>("EggAttachPoint" + i, resources.m_eggCartonBackRow));
			}
			// the carton's art by whether it is open and how many egg birds the level has
			resources.m_cartonOpenSprite = Units.Blank("CartonOpen");
			resources.m_cartonOpen4EggSprite = Units.Blank("CartonOpen4Eggs");
			resources.m_cartonOpen1EggSprite = Units.Blank("CartonOpen1Egg");
			resources.m_cartonClosedSprite = Units.Blank("CartonClosed");
		}

		// Level02's 12x8 field with ants from the west; wheat at (6, 6) and (7, 6), breakable rocks at (6, 1) and (7, 1).
		static void BuildActionsLevel()
		{
			Map map = new Map();
			map.m_width = 12;
			map.m_height = 8;
			map.m_spawnPoints.Add(new Vector2Int(0, 3));
			map.m_units.Add(new KeyValuePair<string, Vector2Int>("Wheat", new Vector2Int(6, 6)));
			map.m_units.Add(new KeyValuePair<string, Vector2Int>("Wheat", new Vector2Int(7, 6)));
			map.m_units.Add(new KeyValuePair<string, Vector2Int>("BreakableRock", new Vector2Int(6, 1)));
			map.m_units.Add(new KeyValuePair<string, Vector2Int>("BreakableRock", new Vector2Int(7, 1)));

			Level level = NewLevel(C_ACTIONS_LEVEL, map);
			level.m_workerCount = 3;
			level.m_goldPerDay = new List<int> { 20, 10, 10 };
			level.m_nightSpawnDelay = (FixedPoint)1f;
			level.m_structuresAvailable = new List<StructureUnit>
			{
				Units.Prefab<StructureUnit>("Wall"), Units.Prefab<StructureUnit>("Strawberry"), Units.Prefab<StructureUnit>("Watermelon"),
				Units.Prefab<StructureUnit>("Cleaver"), Units.Prefab<StructureUnit>("RollingPin"),
			};
			OffersPages(level);
		}
	}
}
