// The start: the scenes the game loads by name, built from the game's own classes (scenes are not files here).
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityPlayer
{
	public static class Scenes
	{
		public const string C_LOADING_SCENE = "Loading";

		static LevelData s_splash;
		static LevelData s_worldMap;
		static List<LevelData> s_levels;

		static LevelData NewLevelData(string id)
		{
			LevelData data = ScriptableObject.CreateInstance<LevelData>();
			data.name = id;
			data.m_id = id;
			data.m_displayName = id;
			return data;
		}

		public static void Register()
		{
			s_splash = NewLevelData("SplashScreen");
			s_worldMap = NewLevelData("WorldMap");
			s_levels = new List<LevelData> { s_splash, s_worldMap };
			s_levels.AddRange(Levels.Register());
			PlayerLoop.RegisterScene(GameConstants.C_MASTER_SCENE_NAME, BuildMaster);
			PlayerLoop.RegisterScene(C_LOADING_SCENE, BuildLoading);
			PlayerLoop.RegisterScene(s_splash.m_id, BuildSplash);
			PlayerLoop.RegisterScene(s_worldMap.m_id, BuildWorldMap);
			RunModes.Register();
		}

		static T AddSystem<T>(Transform parent) where T : Component
		{
			return Wiring.Share(Wiring.Create<T>(typeof(T).Name, parent));
		}

		static void BuildMaster()
		{
			GameObject root = new GameObject("GameSystem");
			GameSystem game = Wiring.Share(root.AddComponent<GameSystem>());
			game.m_buildID = "1.0.0";
			game.m_loadingScene = C_LOADING_SCENE;
			game.m_levelList = new List<LevelData>(s_levels);
			game.m_releaseLevelList = new List<LevelData>(s_levels);
			game.m_freeDemoLevelList = new List<LevelData>();
			game.m_splashScreenLevel = s_splash;
			game.m_worldMapLevel = s_worldMap;
			game.m_defaultStartupLevel = s_worldMap;
			game.m_demoLevels = new List<string>();
			game.m_tutorialLevels = new List<string>(Levels.s_tutorialLevels);
			game.m_runMode = RunModes.s_runMode;

			Camera camera = AddSystem<Camera>(root.transform);
			camera.gameObject.tag = "MainCamera";
			EventSystem eventSystem = AddSystem<EventSystem>(root.transform);
			eventSystem.gameObject.AddComponent<StandaloneInputModule>();
			GameStrings strings = AddSystem<GameStrings>(root.transform);
			strings.m_supportedLanguages = new List<SupportedLanguages> { SupportedLanguages.english, SupportedLanguages.french, SupportedLanguages.italian, SupportedLanguages.german, SupportedLanguages.spanish, SupportedLanguages.vietnamese };
			AudioEngine audio = AddSystem<AudioEngine>(root.transform);
			audio.m_masterMixer = new AudioMixer();
			AddSystem<Player>(root.transform);
			AddSystem<UnitSystem>(root.transform);
			AddSystem<Grid>(root.transform);
			AddSystem<DataQuerySystem>(root.transform);
			AddSystem<ScoreSystem>(root.transform);
			AddSystem<VFXManager>(root.transform);
			AddSystem<UnitSelection>(root.transform);
			AddSystem<AnimationSystem>(root.transform);
			Units.WireSystems(root.transform);

			UISystem ui = AddSystem<UISystem>(root.transform);
			ui.m_tooltipPrefab = Prefabs.s_tooltip;
			ui.m_radialMenuPrefab = Prefabs.s_radialMenu;
			ui.m_tooltipCanvas = Wiring.Create<Canvas>("TooltipCanvas", ui.transform);
			// the HUD's canvas is on the UISystem's object, its panels below it (a language change relabels them)
			Canvas canvas = ui.gameObject.AddComponent<Canvas>();
			ui.m_canvases = new List<Canvas> { canvas };
			Wiring.Fill(ui);
			// the panels that pause the game while one of them is open
			ui.m_pausePanels = new List<UIControl> { ui.m_settingsPanel, ui.m_almanacPanel, ui.m_creditsPanel };
			// the panels start hidden, as in the scene; the screen fader shows at Awake
			foreach (FieldInfo field in typeof(UISystem).GetFields())
			{
				UIControl panel = field.GetValue(ui) as UIControl;
				if (panel != null && panel != ui.m_screenFader)
				{
					panel.m_visible = false;
				}
			}
			foreach (Component c in new Component[] { game, camera, strings, audio }) // ui filled above: a second fill would add its button listeners twice
			{
				Wiring.Fill(c);
			}
			SceneButtons.Master(ui);
			MasterPanels.Wire(ui);
			Levels.WireHud(ui);
			Levels.WireLevelPanels(ui);
			RunModes.Master(game, ui);
			Levels.WireDevTools(game, ui);
			Levels.WireSaves(ui);
		}

		static void BuildLoading()
		{
			Canvas canvas = Wiring.Create<Canvas>("LoadingCanvas", null);
			Wiring.Fill(Wiring.Create<LoadingPanel>("LoadingPanel", canvas.transform));
		}

		static void BuildSplash()
		{
			Canvas canvas = Wiring.Create<Canvas>("SplashCanvas", null);
			SplashScreenPanel panel = Wiring.Create<SplashScreenPanel>("SplashScreenPanel", canvas.transform);
			panel.m_canvas = canvas;
			Wiring.Fill(panel);
			SceneButtons.Splash(panel);
		}

		static void BuildWorldMap()
		{
			Canvas canvas = Wiring.Create<Canvas>("WorldMapCanvas", null);
			WorldMapPanel panel = Wiring.Create<WorldMapPanel>("WorldMapPanel", canvas.transform);
			panel.m_canvas = canvas;
			List<MapNode> nodes = new List<MapNode>();
			// the levels open one after the other in the order of the list, from the one played after the tutorial on: each node's
			// prerequisite is the level before it (a tutorial level, played before the map opens, is none's)
			MapNode previous = null;
			foreach (LevelData level in s_levels)
			{
				if (level == s_splash || level == s_worldMap)
				{
					continue;
				}
				MapNode node = Wiring.Create<MapNode>(level.m_id, panel.transform);
				node.m_levelData = level;
				if (System.Array.IndexOf(Levels.s_tutorialLevels, level.m_id) < 0)
				{
					node.m_prerequisiteLevel = previous;
					previous = node;
				}
				Wiring.Fill(node);
				nodes.Add(node);
			}
			panel.m_strawberryLevels = nodes;
			panel.m_carrotLevels = new List<MapNode>();
			panel.m_pineappleLevels = new List<MapNode>();
			LevelData last = nodes[nodes.Count - 1].m_levelData;
			panel.m_endOfGameLevel = last;
			panel.m_endOfFreeDemoLevel = last;
			panel.m_world2UnlockLevel = last;
			panel.m_world3UnlockLevel = last;
			panel.m_showLeaderboardString = "UI/WorldMapPanel/ShowLeaderboard";
			panel.m_hideLeaderboardString = "UI/WorldMapPanel/HideLeaderboard";
			Wiring.Fill(panel);
			// the challenge panel and the tutorial panels start hidden, as in the scene; the panel shows them when its code decides
			foreach (UIControl hidden in new UIControl[] { panel.m_challengeLevelPanel, panel.m_tutorialPanel1, panel.m_tutorialArrow1, panel.m_tutorialPanel2, panel.m_tutorialArrow2, panel.m_tutorialPanel3, panel.m_tutorialArrow3 })
			{
				hidden.m_visible = false;
			}
			Levels.WireWorldMap(panel);
			MasterPanels.WireWorldMap(panel);
			RunModes.WorldMap(panel);
		}
	}
}
