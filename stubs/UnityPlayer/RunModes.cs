// The start: the build's run mode (the master scene's GameSystem.m_runMode, `--run-mode <name>` or Host.Start(RunMode)),
// the demo lists and the Steamworks prefab the master scene holds, the demo complete panel as the scene wires it,
// and the stage demo's closing splash screen scene.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityPlayer
{
	public static class RunModes
	{
		public const string C_STAGE_DEMO_COMPLETE = "StageDemoCompleteSplashScreen";

		// the run mode of the build the start plays (standalone unless the host names another)
		public static RunMode s_runMode = RunMode.standalone;

		static LevelData s_stageDemoComplete;

		// A run mode by its name in the game's RunMode (any case); false for an unknown name.
		public static bool TryParse(string name, out RunMode mode)
		{
			string known = Array.Find(Enum.GetNames(typeof(RunMode)), n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
			mode = known != null ? (RunMode)Enum.Parse(typeof(RunMode), known) : RunMode.standalone;
			return known != null;
		}

		// The stage demo's closing splash screen: a splash screen whose Play starts the stage demo level again.
		public static void Register()
		{
			s_stageDemoComplete = ScriptableObject.CreateInstance<LevelData>();
			s_stageDemoComplete.name = C_STAGE_DEMO_COMPLETE;
			s_stageDemoComplete.m_id = C_STAGE_DEMO_COMPLETE;
			s_stageDemoComplete.m_displayName = C_STAGE_DEMO_COMPLETE;
			PlayerLoop.RegisterScene(C_STAGE_DEMO_COMPLETE, BuildStageDemoComplete);
		}

		static void BuildStageDemoComplete()
		{
			Canvas canvas = Wiring.Create<Canvas>("StageDemoCompleteCanvas", null);
			SplashScreenPanel panel = Wiring.Create<SplashScreenPanel>("SplashScreenPanel", canvas.transform);
			panel.m_canvas = canvas;
			Wiring.Fill(panel);
			SceneButtons.Splash(panel);
		}

		// The master scene's run mode values: the demo lists name the level a demo build plays, the start's first (Level02).
		public static void Master(GameSystem game, UISystem ui)
		{
			List<LevelData> levels = game.m_levelList.FindAll(l => l != game.m_splashScreenLevel && l != game.m_worldMapLevel);
			game.m_demoLevels = new List<string> { levels[0].m_id };
			game.m_freeDemoLevelList = new List<LevelData> { levels[0] };
			game.m_stageDemoLevel = levels[0].m_id;
			game.m_stageDemoCompleteSplashScreenLevel = s_stageDemoComplete;
			game.m_levelList.Add(s_stageDemoComplete);
			game.m_demoTowerPagesUnlocked = new List<TowerAlmanacData> { MasterPanels.s_towerPages[0] };
			game.m_demoCreepPagesUnlocked = new List<CreepAlmanacData> { MasterPanels.s_creepPages[0] };
			// the alpha build (the game's default run mode) is its playtest build: it asks the post-level survey
			game.m_postLevelSurveysEnabled = game.m_runMode == RunMode.alpha;
			game.m_steamworksPrefab = PlayerLoop.BuildAsset(() => new GameObject("Steamworks").AddComponent<SteamManager>().gameObject);

			DemoCompletePanel demo = ui.m_demoCompletePanel;
			demo.m_initialMessage = "UI/DemoCompletePanel/Initial";
			demo.m_postEntryMessage = "UI/DemoCompletePanel/PostEntry";
			demo.m_emailEditBox.m_inputField.onValueChanged.AddListener(s => demo.EmailEntryTextChanged());
			demo.m_emailEditBox.m_inputField.onEndEdit.AddListener(s => demo.EmailEntryEditEnd());
			UIButton reset = Wiring.Fill(Wiring.Create<UIButton>("DemoResetButton", demo.transform));
			reset.m_buttonComponent.onClick.AddListener(demo.ResetButtonClick);
		}

		// The world map's last free demo level: the free demo complete panel shows once it is won.
		public static void WorldMap(WorldMapPanel panel)
		{
			List<LevelData> free = GameSystem.Get().m_freeDemoLevelList;
			panel.m_endOfFreeDemoLevel = free[free.Count - 1];
		}
	}
}
