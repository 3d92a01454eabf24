// The start: the developer tools of the master scene (GameSystem.m_debuggingEnabled) wired as the scene's inspector sets them:
// debug panel (checkboxes, buttons without a field: `click DebugVictoryButton`...), level and save lists, wave editor,
// balance test editor; and the BalanceTest level (its level script on the Level object), which the level list and the
// balance test editor load by id. List items are clicked by their label (`click Level02`).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace UnityPlayer
{
	public static partial class Levels
	{
		public const string C_BALANCE_TEST = "BalanceTest";

		static LevelData s_balanceTest;

		// the BalanceTest scene: not a world map node; GameSystem's level list names it
		public static void RegisterDevTools()
		{
			s_balanceTest = NewLevel(C_BALANCE_TEST, BuildBalanceTest);
		}

		// A plain 12x8 field, one spawn point in the west, gold for towers on each of its nights.
		static void BuildBalanceTest()
		{
			Map map = new Map();
			map.m_width = 12;
			map.m_height = 8;
			map.m_spawnPoints.Add(new Vector2Int(0, 3));
			Level level = NewLevel(C_BALANCE_TEST, map);
			level.m_workerCount = 5;
			level.m_goldPerDay = new List<int> { 30, 10 };
			level.m_nightSpawnDelay = (FixedPoint)1f;
			level.m_structuresAvailable = new List<StructureUnit> { Units.Prefab<StructureUnit>("Wall"), Units.Prefab<StructureUnit>("Strawberry") };
			level.m_optionalLevelSpecificScript = level.gameObject.AddComponent<BalanceTest>();
		}

		public static void WireDevTools(GameSystem game, UISystem ui)
		{
			game.m_levelList.Add(s_balanceTest);
			ListItems(ui.m_levelSelectList);
			ListItems(ui.m_saveSelectList);
			WireDebugPanel(ui.m_debugPanel);
			WireWaveEditor(ui.m_waveEditorPanel);
			WireBalanceTestEditor(ui.m_balanceTestEditorPanel);
		}

		static void WireDebugPanel(DebugPanel panel)
		{
			panel.m_unlimitedResourcesCheckbox.m_toggle.onValueChanged.AddListener(panel.UnlimitedResourcesCheckboxValueChanged);
			panel.m_debugOverlaysCheckbox.m_toggle.onValueChanged.AddListener(panel.DebugOverlaysCheckboxValueChanged);
			Wiring.Fill(Wiring.Create<UICheckbox>("DebugCakeInvulnerableCheckbox", panel.transform)).m_toggle.onValueChanged.AddListener(panel.CakeInvulnerableCheckboxValueChanged);
			Wiring.Fill(Wiring.Create<UICheckbox>("DebugFreeAbilsCheckbox", panel.transform)).m_toggle.onValueChanged.AddListener(panel.FreeAbilsCheckboxValueChanged);
			SceneButton(panel, "DebugVictoryButton", panel.VictoryButtonClicked);
			SceneButton(panel, "DebugDefeatButton", panel.DefeatButtonClicked);
			SceneButton(panel, "DebugResetProgressButton", panel.ResetProgressButtonClicked);
			SceneButton(panel, "DebugCompleteSelectedLevelButton", panel.CompleteSelectedLevelButtonClicked);
			SceneButton(panel, "DebugCompleteAllLevelsButton", panel.CompleteAllLevelsButtonClicked);
			SceneButton(panel, "DebugMaxLevelProgressButton", panel.MaxLevelProgressButtonClicked);
			SceneButton(panel, "DebugResetTutorialButton", panel.ResetTutorialButtonClicked);
			SceneButton(panel, "DebugFinishTutorialButton", panel.FinishTutorialButtonClicked);
			SceneButton(panel, "DebugShowPostLevelSurveysButton", panel.ShowPostLevelSurveys);
			SceneButton(panel, "DebugSaveButton", panel.SaveButtonClicked);
			SceneButton(panel, "DebugTestButton", panel.TestButtonClicked);
			SceneButton(panel, "DebugResetNameButton", panel.ResetNameButtonClicked);
			SceneButton(panel, "DebugFPSButton", panel.FPSButtonClicked);
			SceneButton(panel, "DebugCloseButton", panel.CloseButtonClicked);
		}

		static void WireWaveEditor(WaveEditorPanel panel)
		{
			ListItems(panel.m_spawnPointsList);
			panel.m_spawnPointsList.m_waveEditorPanel = panel;
			panel.m_nightEdit.m_inputField.onEndEdit.AddListener(s => panel.NightEditConfirm());
			panel.m_nightSlider.m_slider.onValueChanged.AddListener(f => panel.NightSliderValueChanged());
			panel.m_waveCountEdit.m_inputField.onEndEdit.AddListener(s => panel.WaveCountEditConfirm());
			panel.m_waveConfigPrefab = PlayerLoop.BuildAsset(() =>
			{
				WaveConfig config = Wiring.Fill(Wiring.Create<WaveConfig>("WaveConfig", null));
				config.gameObject.AddComponent<WaveConfigListeners>();
				return config;
			});
		}

		static void WireBalanceTestEditor(BalanceTestEditorPanel panel)
		{
			ListItems(panel.m_testList);
			panel.m_copyAbilsPromptLabel.m_visible = false;
			panel.m_nightIndexSlider.m_slider.onValueChanged.AddListener(f => panel.NightIndexSliderValueChanged());
			SceneButton(panel, "BalanceClearMapButton", panel.ClearMapButtonClicked);
			SceneButton(panel, "BalanceLoadTestButton", panel.LoadTestButtonClicked);
			SceneButton(panel, "BalanceSaveSelectedTestButton", panel.SaveSelectedTestButtonClicked);
			SceneButton(panel, "BalanceSaveTestAsNewButton", panel.SaveTestAsNewButtonClicked);
			SceneButton(panel, "BalanceDeleteTestButton", panel.DeleteTestButtonClicked);
			SceneButton(panel, "BalanceRunTestsButton", panel.RunTestsButtonClicked);
			SceneButton(panel, "BalanceRunSelectedButton", panel.RunSelectedButtonClicked);
			SceneButton(panel, "BalanceProgramAbilsButton", panel.ProgramAbilsButtonClicked);
			SceneButton(panel, "BalanceCopyAbilsButton", panel.CopyAbilsButtonClicked);
		}

		static void SceneButton(Component panel, string name, UnityAction onClick)
		{
			Wiring.Fill(Wiring.Create<UIButton>(name, panel.transform)).m_buttonComponent.onClick.AddListener(onClick);
		}

		// A list's item button is a prefab whose click calls its OnListItemClick (the prefab's own listener, kept by its clones).
		static void ListItems(UIList list)
		{
			Object.Destroy(list.m_listButton.gameObject);
			list.m_listButton = PlayerLoop.BuildAsset(() =>
			{
				UIListItemButton item = Wiring.Fill(Wiring.Create<UIListItemButton>("ListItemButton", null));
				item.gameObject.AddComponent<ListItemListener>();
				return item;
			});
		}
	}

	// Stands for a list item prefab's persistent click listener (its OnListItemClick), which Unity keeps in each clone.
	public class ListItemListener : MonoBehaviour
	{
		void Awake()
		{
			UIButton item = GetComponent<UIButton>();
			item.m_buttonComponent.onClick.AddListener((UnityAction)System.Delegate.CreateDelegate(typeof(UnityAction), item, "OnListItemClick"));
		}
	}

	// Stands for the wave config prefab's persistent listeners of its edit boxes and dropdown.
	public class WaveConfigListeners : MonoBehaviour
	{
		void Awake()
		{
			WaveConfig config = GetComponent<WaveConfig>();
			config.m_countEditBox.m_inputField.onEndEdit.AddListener(s => config.CountEditConfirm());
			config.m_spawnDelayEditBox.m_inputField.onEndEdit.AddListener(s => config.SpawnDelayEditConfirm());
			config.m_waveDelayEditBox.m_inputField.onEndEdit.AddListener(s => config.WaveDelayEditConfirm());
			config.m_swarmPatternDropdown.m_dropdown.onValueChanged.AddListener(i => config.SwarmPatternDropdownValueChanged());
		}
	}
}
