// The start: Level09, whose nights bring on every creep type of the game, with a tower of each kind on the map or in its
// building panel, and a rock that BroAnt throws.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UnityPlayer
{
	public static partial class Levels
	{
		public const string C_LEVEL09 = "Level09";

		// After the first level: the first (the demos' level) and the last (the end of the game) stay as they are.
		static void RegisterUnits(List<LevelData> levels)
		{
			levels.Insert(1, NewLevel(C_LEVEL09, BuildLevel09));
		}

		// The HUD's parts the creeps need: the arrow the spice tutorial points at the first spice with; the bosses' HP bar
		// (a slider, its segment ticks).
		static void WireUnitsHud(UISystem ui)
		{
			ui.m_resourcesPanel.m_tutorialBouncingArrow = PlayerLoop.BuildAsset(() => new GameObject("TutorialBouncingArrow").AddComponent<SpriteRenderer>().gameObject);
			HPBar bar = ui.m_bossBarPanel.m_hpBar;
			bar.m_segmentPrefab = PlayerLoop.BuildAsset(() => Wiring.Create<UIImage>("Segment", null).gameObject);
			bar.m_rectTransform = bar.GetComponent<RectTransform>();
			if (bar.m_sliders == null || bar.m_sliders.Count == 0)
			{
				bar.m_sliders = new List<Slider> { Wiring.Create<Slider>("Slider0", bar.transform) };
			}
		}

		// A level unlocks the almanac pages of the towers its building panel offers.
		static void OffersPages(Level level)
		{
			level.m_towerPagesUnlocked = MasterPanels.s_towerPages.FindAll(page => level.m_structuresAvailable.Contains(page.m_tower.m_structureUnit));
		}

		// ---- Level09: a 16x9 field, creeps from the west; a ridge of rocks in the middle that the ground path goes round ----

		static void BuildLevel09()
		{
			Map map = new Map();
			map.m_width = 16;
			map.m_height = 9;
			map.m_spawnPoints.Add(new Vector2Int(0, 4));
			foreach (Vector2Int rock in new[] { new Vector2Int(6, 3), new Vector2Int(6, 4), new Vector2Int(6, 5) })
			{
				map.m_terrain.Add(new KeyValuePair<string, Vector2Int>("Rock", rock));
			}
			map.m_units.Add(new KeyValuePair<string, Vector2Int>("BroAntThrowable", new Vector2Int(3, 2)));
			map.m_units.Add(new KeyValuePair<string, Vector2Int>("Strawberry", new Vector2Int(4, 6)));
			map.m_units.Add(new KeyValuePair<string, Vector2Int>("Watermelon", new Vector2Int(9, 6)));
			map.m_units.Add(new KeyValuePair<string, Vector2Int>("Cleaver", new Vector2Int(11, 2)));

			Level level = NewLevel(C_LEVEL09, map);
			level.m_workerCount = 3;
			level.m_goldPerDay = new List<int> { 20, 10, 10, 10, 10, 10 };
			level.m_nightSpawnDelay = (FixedPoint)1f;
			level.m_structuresAvailable = new List<StructureUnit>
			{
				Units.Prefab<StructureUnit>("Wall"), Units.Prefab<StructureUnit>("Strawberry"), Units.Prefab<StructureUnit>("RollingPin"),
				Units.Prefab<StructureUnit>("Frosting"), Units.Prefab<StructureUnit>("Carrot"),
			};
			OffersPages(level);
		}
	}
}
