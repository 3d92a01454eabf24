// The start: the level scenes (Level prefab, Tiled map stand-in, camera, spawn point and terrain prefabs) with their LevelData,
// and the controls a level is played with (world map nodes, building panel, ready button, victory/defeat panel) wired as the scenes do.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UnityPlayer
{
	public static partial class Levels
	{
		public const string C_LEVEL02 = "Level02";

		// A level's map: grid size, its spawn points and the squares of its terrain objects and preplaced units (Tiled names).
		class Map
		{
			public int m_width;
			public int m_height;
			public List<Vector2Int> m_spawnPoints = new List<Vector2Int>();
			public List<KeyValuePair<string, Vector2Int>> m_terrain = new List<KeyValuePair<string, Vector2Int>>();
			public List<KeyValuePair<string, Vector2Int>> m_units = new List<KeyValuePair<string, Vector2Int>>();
		}

		struct Vector2Int
		{
			public int x;
			public int y;

			public Vector2Int(int x, int y)
			{
				this.x = x;
				this.y = y;
			}
		}

		// The levels of the world map, their scenes registered by id.
		public static List<LevelData> Register()
		{
			List<LevelData> levels = new List<LevelData>();
			levels.Add(NewLevel(C_LEVEL02, BuildLevel02));
			levels.AddRange(RegisterTutorials());
			levels.Add(RegisterActions());
			RegisterUnits(levels);
			RegisterDevTools();
			return levels;
		}

		static LevelData NewLevel(string id, System.Action build)
		{
			LevelData data = ScriptableObject.CreateInstance<LevelData>();
			data.name = id;
			data.m_id = id;
			data.m_displayName = "Levels/" + id;
			data.m_versionNumber = 1;
			data.m_layoutVersionNumber = 1;
			PlayerLoop.RegisterScene(id, build);
			return data;
		}

		// ---- Level02: a 12x8 field, ants from the west; a walled-in corner where the cake can't go ----

		static void BuildLevel02()
		{
			Map map = new Map();
			map.m_width = 12;
			map.m_height = 8;
			map.m_spawnPoints.Add(new Vector2Int(0, 3));
			foreach (Vector2Int rock in new[] { new Vector2Int(9, 6), new Vector2Int(9, 7), new Vector2Int(10, 5), new Vector2Int(11, 5), new Vector2Int(5, 0) })
			{
				map.m_terrain.Add(new KeyValuePair<string, Vector2Int>("Rock", rock));
			}
			map.m_units.Add(new KeyValuePair<string, Vector2Int>("Wall", new Vector2Int(2, 6)));

			Level level = NewLevel(C_LEVEL02, map);
			level.m_workerCount = 3;
			level.m_goldPerDay = new List<int> { 20, 10 };
			level.m_nightSpawnDelay = (FixedPoint)1f;
			level.m_structuresAvailable = new List<StructureUnit> { Units.Prefab<StructureUnit>("Wall"), Units.Prefab<StructureUnit>("Strawberry") };
		}

		// The Level object of a scene with its map, camera and prefabs; the caller sets the level's own values.
		static Level NewLevel(string id, Map map)
		{
			GameObject root = new GameObject(id);
			Level level = root.AddComponent<Level>();
			level.m_cakeUnit = Units.Prefab<StructureUnit>("CakeStrawberry");
			level.m_spawnDataFile = UnityEngine.Resources.Load<TextAsset>(GameConstants.C_SPAWN_DATA_DIR_RESOURCES + id);
			EndlessValues(level, id);
			level.m_spawnPointPrefab = PlayerLoop.BuildAsset(SpawnPoint);
			level.m_terrainObjectPrefabs = new List<TerrainObject> { PlayerLoop.BuildAsset(Rock) };
			level.m_borderDoodads = Child(root, "BorderDoodads", 0f, 0f);
			level.m_blockerDoodads = Child(root, "BlockerDoodads", 0f, 0f);
			level.m_sandDoodads = Child(root, "SandDoodads", 0f, 0f);

			// the camera of the level
			GameObject cameraObject = new GameObject("MainCamera");
			cameraObject.transform.SetParent(root.transform, false);
			cameraObject.transform.position = new Vector3(map.m_width / 2f, map.m_height / 2f, -10f);
			MainCamera mainCamera = cameraObject.AddComponent<MainCamera>();
			mainCamera.m_camera = cameraObject.AddComponent<Camera>();
			mainCamera.m_edgeBuffer = 1f;
			mainCamera.m_mouseSpeed = 1f;
			mainCamera.m_default_Size = map.m_height / 2f;
			mainCamera.m_16_9_Size = map.m_height / 2f;
			mainCamera.m_16_10_Size = map.m_height / 2f;
			mainCamera.m_4_3_Size = map.m_height / 2f;
			mainCamera.m_5_4_Size = map.m_height / 2f;
			level.m_mainCamera = mainCamera;

			// the map imported from Tiled: its top-left corner at (0, height); objects by tag, named as the level reads them
			Tiled2Unity.TiledMap tiled = new GameObject("TiledMap").AddComponent<Tiled2Unity.TiledMap>();
			tiled.transform.SetParent(root.transform, false);
			tiled.transform.position = new Vector3(0f, map.m_height, 0f);
			tiled.NumTilesWide = map.m_width;
			tiled.NumTilesHigh = map.m_height;
			level.m_tiledMap = tiled;
			new GameObject("Ground").AddComponent<MeshRenderer>().transform.SetParent(tiled.transform, false);
			TiledObject(tiled, Tags.mapBounds, "MapBounds", map.m_width - 1, map.m_height - 1);
			for (int i = 0; i < map.m_spawnPoints.Count; i++)
			{
				TiledObject(tiled, Tags.spawnPoints, i.ToString(), map.m_spawnPoints[i].x, map.m_spawnPoints[i].y);
			}
			// Tiled places objects by their top-left corner: a 1x1 object of square (x, y) is at (x, y + 1)
			foreach (KeyValuePair<string, Vector2Int> terrain in map.m_terrain)
			{
				TiledObject(tiled, Tags.terrainObjects, terrain.Key, terrain.Value.x, terrain.Value.y + 1);
			}
			foreach (KeyValuePair<string, Vector2Int> unit in map.m_units)
			{
				TiledObject(tiled, Tags.units, unit.Key, unit.Value.x, unit.Value.y + 1);
			}
			return level;
		}

		static Transform Child(GameObject parent, string name, float x, float y)
		{
			Transform child = new GameObject(name).transform;
			child.SetParent(parent.transform, false);
			child.position = new Vector3(x, y, 0f);
			return child;
		}

		static void TiledObject(Tiled2Unity.TiledMap tiled, string tag, string name, float x, float y)
		{
			Child(tiled.gameObject, name, x, y).gameObject.tag = tag;
		}

		static SpawnPoint SpawnPoint()
		{
			SpawnPoint spawn = Wiring.Fill(Wiring.Create<SpawnPoint>("SpawnPoint", null));
			spawn.m_queenEggs = null;
			// its path length shows with the debug overlays only (DebugPanel)
			spawn.m_pathLengthLabel.m_visible = false;
			foreach (PathingLine line in new[] { spawn.m_pathingLine, spawn.m_flyerPathingLine, spawn.m_grasshopperPathingLine })
			{
				line.m_grasshopperLinePrefab = PlayerLoop.BuildAsset(() => Units.Line("GrasshopperLine"));
			}
			// the worm waves of endless mode (where the level's endless data has them): a worm, then two once the block is strong enough
			spawn.m_wormPatterns = new List<SwarmPattern> { UnityEngine.Resources.Load<SwarmPattern>(Units.C_SWARM_PATTERNS + "Worm"), UnityEngine.Resources.Load<SwarmPattern>(Units.C_SWARM_PATTERNS + "Worm2") };
			return spawn;
		}

		// Rocks: nothing walks or builds there; flyers pass over.
		static TerrainObject Rock()
		{
			TerrainObject rock = new GameObject("Rock").AddComponent<TerrainObject>();
			rock.m_groundPathingAllowed = false;
			rock.m_flyerPathingAllowed = true;
			rock.m_wallConstructionAllowed = false;
			rock.gameObject.AddComponent<SpriteRenderer>();
			return rock;
		}

		// ---- the controls a level is played with, as the scenes' inspectors connect them ----

		// The master scene's HUD: building panel buttons, ready button, victory/defeat panel.
		public static void WireHud(UISystem ui)
		{
			WireUnitsHud(ui);
			BuildingPanel panel = ui.m_buildingPanel;
			// the building panel is part of the HUD: shown (its buttons and cake button show and hide with the level)
			panel.m_visible = true;
			panel.m_buildingButtons = new List<BuildingButton>();
			for (int i = 0; i < 5; i++)
			{
				panel.m_buildingButtons.Add(Wiring.Fill(Wiring.Create<BuildingButton>("BuildingButton" + (i + 1), panel.m_buildingButtonsContainer.transform)));
			}
			panel.m_buildingButtonUseOrder = new List<BuildingButton>(panel.m_buildingButtons);
			List<BuildingButton> buttons = new List<BuildingButton>(panel.m_buildingButtons);
			buttons.Add(panel.m_cakeButton);
			foreach (BuildingButton button in buttons)
			{
				BuildingButton b = button;
				b.m_buttonComponent.onClick.AddListener(() => b.BuildingButtonClick());
			}

			ui.m_resourcesPanel.m_cartonButton.m_buttonComponent.onClick.AddListener(ui.m_resourcesPanel.EggCartonClick);

			ui.m_spawnPreviewPanel.m_waveStringLink = "UI/SpawnPreviewPanel/Wave";
			ui.m_spawnPreviewPanel.m_spawnWavePrefab = PlayerLoop.BuildAsset(() => SpawnPreviewWave(Wiring.Create<SpawnPreviewWave>("SpawnPreviewWave", null)).gameObject);

			ReadyDefendButton ready = ui.m_readyDefendButton;
			ready.m_mustPlaceCakeString = "UI/ReadyDefendButton/MustPlaceCake";
			ready.m_waitForCakeRepairString = "UI/ReadyDefendButton/WaitForCakeRepair";
			ready.m_animator.runtimeAnimatorController = Units.Controller("Day", "readyGlow", "transitionToDay", "transitionToNight");
			ready.m_buttonComponent.onClick.AddListener(() => ready.ReadyButtonClick());

			VictoryDefeatPanel victory = ui.m_victoryDefeatPanel;
			victory.m_victoryString = "UI/VictoryDefeatPanel/Victory";
			victory.m_defeatString = "UI/VictoryDefeatPanel/Defeat";
			victory.m_endlessEnabledTooltip = "UI/VictoryDefeatPanel/EndlessEnabled";
			victory.m_endlessDisabledTooltip = "UI/VictoryDefeatPanel/EndlessDisabled";
			victory.m_restartLevelButton.m_buttonComponent.onClick.AddListener(() => victory.ResetButtonClick());
			victory.m_demoRestartLevelButton.m_buttonComponent.onClick.AddListener(() => victory.ResetButtonClick());
			victory.m_demoContinueButton.m_buttonComponent.onClick.AddListener(() => victory.ContinueButtonClick());
			WireActionsHud(ui);
			WireEndless(ui);
		}

		// A creep shown in a spawn preview: its tooltip names it and points to the almanac.
		public static SpawnPreviewWave SpawnPreviewWave(SpawnPreviewWave wave)
		{
			wave.m_almanacTooltipHint = "UI/SpawnPreviewWave/AlmanacHint";
			wave.m_newCreepTooltipHint = "UI/SpawnPreviewWave/NewCreepHint";
			return Wiring.Fill(wave);
		}

		// The world map's nodes open their popup; the popup's Play button plays the level.
		public static void WireWorldMap(WorldMapPanel panel)
		{
			// a level's cake as the nodes and the challenge list show it by its victory level: not won, won with slices lost
			// (by how many), with a bandaid, whole
			Sprite empty = Units.Blank("NodeCakeEmpty");
			List<Sprite> damaged = new List<Sprite> { Units.Blank("NodeCakeDamaged1"), Units.Blank("NodeCakeDamaged2"), Units.Blank("NodeCakeDamaged3") };
			Sprite bandaid = Units.Blank("NodeCakeBandaid");
			Sprite happy = Units.Blank("NodeCakeHappy");
			foreach (MapNode node in panel.m_strawberryLevels)
			{
				MapNode n = node;
				n.m_nodeEmptyImage = empty;
				n.m_nodeNormalDamagedImages = damaged;
				n.m_nodeNormalBandaidImage = bandaid;
				n.m_nodeNormalHappyImage = happy;
				n.m_buttonComponent.onClick.AddListener(() => n.MapNodeClick());
			}
			ChallengeLevelList list = panel.m_challengeLevelPanel.m_levelList;
			list.m_nodeEmptyImage = empty;
			list.m_nodeNormalDamagedImages = damaged;
			list.m_nodeNormalBandaidImage = bandaid;
			list.m_nodeNormalHappyImage = happy;
			MapNodePopupPanel popup = panel.m_mapNodePopupPanel;
			popup.m_playString = "UI/MapNodePopupPanel/Play";
			popup.m_resumeString = "UI/MapNodePopupPanel/Resume";
			popup.m_scoreAttackEnabledString = "UI/MapNodePopupPanel/ScoreAttackEnabled";
			popup.m_scoreAttackDisabledString = "UI/MapNodePopupPanel/ScoreAttackDisabled";
			popup.m_scoreAttackNoNetworkString = "UI/MapNodePopupPanel/ScoreAttackNoNetwork";
			popup.m_playResumeButton.m_buttonComponent.onClick.AddListener(() => popup.PlayButtonClick());
			SpawnPreviewWave(popup.m_spawnPreviewPrefab);
			WireEndlessWorldMap(panel);
		}
	}
}
