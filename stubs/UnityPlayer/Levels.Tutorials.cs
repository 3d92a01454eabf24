// The start: the tutorial level (Tutorial02) and the levels whose scripts show hints (Level01, Level04, Level05Demo, Level06,
// Level07, Level08), each with its level script on the Level object as the prefab sets it (Level.m_optionalLevelSpecificScript).
// Plain maps: a 12x8 field, one spawn point in the west; the scripts' arrows and sprites are blank objects, hidden at start.
using System.Collections.Generic;
using UnityEngine;

namespace UnityPlayer
{
	public static partial class Levels
	{
		public const string C_TUTORIAL02 = "Tutorial02";

		// the tutorial levels in the order they are played from a fresh progress (GameSystem.m_tutorialLevels)
		public static readonly string[] s_tutorialLevels = { C_TUTORIAL02 };

		// the levels whose scripts show hints until they are won, by id
		static readonly string[] s_hintLevels = { "Level01", "Level04", "Level05Demo", "Level06", "Level07", "Level08" };

		public static List<LevelData> RegisterTutorials()
		{
			List<LevelData> levels = new List<LevelData>();
			levels.Add(NewLevel(C_TUTORIAL02, BuildTutorial02));
			levels.Add(NewLevel("Level01", () => HintLevel<Level01>("Level01").m_wheatArrow = Hidden("WheatArrow")));
			levels.Add(NewLevel("Level04", () => HintLevel<Level04>("Level04")));
			levels.Add(NewLevel("Level05Demo", () => HintLevel<Level05Demo>("Level05Demo").m_wheatArrow = Hidden("WheatArrow")));
			levels.Add(NewLevel("Level06", () => HintLevel<Level06>("Level06")));
			// Level07 brings the ant (its new creep page) and unlocks the cleaver tower (its unlock data), which its building panel offers
			LevelData level07 = null;
			level07 = NewLevel("Level07", () =>
			{
				Level07 script = HintLevel<Level07>("Level07");
				level07.m_newCreep = MasterPanels.s_creepPages[0];
				Level level = script.GetComponent<Level>();
				TowerAlmanacData cleaver = MasterPanels.s_towerPages.Find(page => page.name == "Cleaver");
				level.m_unlock = Unlock(cleaver);
				level.m_towerPagesUnlocked = new List<TowerAlmanacData> { cleaver };
				level.m_structuresAvailable.Add(Units.Prefab<StructureUnit>("Cleaver"));
			});
			levels.Add(level07);
			levels.Add(NewLevel("Level08", () => HintLevel<Level08>("Level08")));
			return levels;
		}

		static Map HintMap(string id)
		{
			Map map = new Map();
			map.m_width = 12;
			map.m_height = 8;
			map.m_spawnPoints.Add(new Vector2Int(0, 3));
			if (id == "Level06")
			{
				// the rocks a bro ant throws, on the way from the spawn point: they flash on a marked path
				map.m_units.Add(new KeyValuePair<string, Vector2Int>("BroAntThrowable", new Vector2Int(2, 3)));
				map.m_units.Add(new KeyValuePair<string, Vector2Int>("BroAntThrowable", new Vector2Int(2, 6)));
			}
			else if (id == "Level01" || id == "Level05Demo")
			{
				// the wheat field whose harvest the hint explains
				map.m_units.Add(new KeyValuePair<string, Vector2Int>("Wheat", new Vector2Int(6, 6)));
			}
			else if (id == "Level08")
			{
				// a rock a worker chops out of the way
				map.m_units.Add(new KeyValuePair<string, Vector2Int>("BreakableRock", new Vector2Int(6, 1)));
			}
			return map;
		}

		// A level with its script (a component of the Level object) and a day's gold for walls and towers.
		static T HintLevel<T>(string id) where T : Component
		{
			Level level = NewLevel(id, HintMap(id));
			level.m_workerCount = 3;
			level.m_goldPerDay = new List<int> { 20, 10 };
			level.m_nightSpawnDelay = (FixedPoint)1f;
			level.m_structuresAvailable = new List<StructureUnit> { Units.Prefab<StructureUnit>("Wall"), Units.Prefab<StructureUnit>("Strawberry") };
			T script = level.gameObject.AddComponent<T>();
			level.m_optionalLevelSpecificScript = script;
			return script;
		}

		// An arrow or sprite of a level script: shown and hidden by the script.
		static GameObject Hidden(string name)
		{
			GameObject go = new GameObject(name);
			go.AddComponent<SpriteRenderer>();
			go.SetActive(false);
			return go;
		}

		// ---- Tutorial02: the cake, the preplaced strawberry tower at (5, 3), four walls, the first nights ----

		static void BuildTutorial02()
		{
			Map map = HintMap(C_TUTORIAL02);
			map.m_units.Add(new KeyValuePair<string, Vector2Int>("Strawberry", new Vector2Int(5, 3)));
			Level level = NewLevel(C_TUTORIAL02, map);
			level.m_tutorialLevel = true;
			level.m_placeCakeHint = false;
			level.m_workerCount = 6;
			level.m_goldPerDay = new List<int> { 20, 10 };
			level.m_nightSpawnDelay = (FixedPoint)1f;
			level.m_structuresAvailable = new List<StructureUnit> { Units.Prefab<StructureUnit>("Wall"), Units.Prefab<StructureUnit>("Strawberry") };
			// the tower it introduces has its almanac page from here on (the ant's unlocks as the spawn preview shows it)
			level.m_towerPagesUnlocked = new List<TowerAlmanacData> { MasterPanels.s_towerPages[0] };

			Tutorial02 tutorial = level.gameObject.AddComponent<Tutorial02>();
			tutorial.m_strawberryTowerPrefab = Units.Prefab<StructureUnit>("Strawberry");
			tutorial.m_strawberryTowerPosition = new GridCoords(5, 3);
			tutorial.m_wallPosition1 = new GridCoords(4, 5);
			tutorial.m_cakePlacementSprite = Hidden("CakePlacementSprite");
			tutorial.m_wallPlacementSprite = Hidden("WallPlacementSprite");
			tutorial.m_strawberryHoverHintSprite = Hidden("StrawberryHoverHintSprite");
			tutorial.m_spawnArrow = Hidden("SpawnArrow");
			tutorial.m_pathArrows = Hidden("PathArrows");
			tutorial.m_strawberryArrow = Hidden("StrawberryArrow");
			foreach (GameObject go in new[] { tutorial.m_cakePlacementSprite, tutorial.m_wallPlacementSprite, tutorial.m_strawberryHoverHintSprite, tutorial.m_spawnArrow, tutorial.m_pathArrows, tutorial.m_strawberryArrow })
			{
				go.transform.SetParent(level.transform, false);
			}
			level.m_optionalLevelSpecificScript = tutorial;
		}

		// What a level unlocks: the tower of an almanac page, named by the page's strings.
		static UnlockData Unlock(TowerAlmanacData page)
		{
			UnlockData unlock = ScriptableObject.CreateInstance<UnlockData>();
			unlock.m_panelTitle = "UI/NewThingUnlockedPanel/Title";
			unlock.m_name = page.m_name;
			unlock.m_tooltip = page.m_description;
			unlock.m_abilityTooltip = page.m_abilityDescription;
			unlock.m_almanacPage = page;
			return unlock;
		}

		// ---- the HUD's panels of a level, as the scene wires them ----

		public static void WireLevelPanels(UISystem ui)
		{
			// the HUD's settings button shows, as in the scene (its Restart and Return to map buttons listen by their names)
			ui.m_settingsButton.m_visible = true;

			// a click on the new creep panel opens the creep's almanac page
			NewCreepPanel newCreep = ui.m_newCreepPanel;
			newCreep.m_pulseScale = new Vector3(1.1f, 1.1f, 1f);
			newCreep.m_pulseTime = 0.5f;
			newCreep.gameObject.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(newCreep.NewCreepPanelOnClick);

			// the unlock panel: its almanac button listens by its name; Continue
			NewThingUnlockedPanel unlocked = ui.m_newThingUnlockedPanel;
			unlocked.m_abilString = "UI/NewThingUnlockedPanel/Ability";
			UIButton continueButton = Wiring.Fill(Wiring.Create<UIButton>("UnlockContinueButton", unlocked.transform));
			continueButton.m_buttonComponent.onClick.AddListener(unlocked.ContinueButtonClick);

			// the spawn preview's creeps open their almanac page; its button shows all the nights' creeps
			SpawnPreviewPanel preview = ui.m_spawnPreviewPanel;
			PlayerLoop.BuildAsset(() => preview.m_spawnWavePrefab.AddComponent<SpawnPreviewWaveListener>());
			UIButton allWaves = Wiring.Fill(Wiring.Create<UIButton>("AllWavesButton", preview.transform));
			allWaves.m_buttonComponent.onClick.AddListener(preview.ToggleAllWavesPanel);
			ui.m_allWavesPanel.m_spawnWavePrefab = preview.m_spawnWavePrefab;
			ui.m_allWavesPanel.m_nightStringLink = "UI/AllWavesPanel/Night";

			WireSurvey(ui);
		}

		// ---- the post-level survey panel of the HUD, as the scene wires it: difficulty radios, five stars, Skip and Submit ----

		static void WireSurvey(UISystem ui)
		{
			PostLevelSurveyPanel panel = ui.m_postLevelSurveyPanel;
			panel.m_minDisplayTimeAfterSubmit = 1f;
			panel.m_tooEasyRadio.m_buttonComponent.onClick.AddListener(panel.SetDifficultyTooEasy);
			panel.m_justRightRadio.m_buttonComponent.onClick.AddListener(panel.SetDifficultyJustRight);
			panel.m_tooHardRadio.m_buttonComponent.onClick.AddListener(panel.SetDifficultyTooHard);
			panel.m_stars = new List<StarRatingButton>();
			for (int i = 0; i < 5; i++)
			{
				StarRatingButton star = Wiring.Create<StarRatingButton>("SurveyStar" + (i + 1), panel.m_surveyControls.transform);
				star.m_surveyPanel = panel;
				// gold when given, lighter under the pointer, grey while not given
				star.m_normalColor = new Color(1f, 0.8f, 0f);
				star.m_hoverColor = new Color(1f, 0.95f, 0.5f);
				star.m_emptyColor = new Color(0.5f, 0.5f, 0.5f);
				Wiring.Fill(star);
				star.m_buttonComponent.onClick.AddListener(star.OnClick);
				panel.m_stars.Add(star);
			}
			UIButton skip = Wiring.Fill(Wiring.Create<UIButton>("SurveySkipButton", panel.m_surveyControls.transform));
			skip.m_buttonComponent.onClick.AddListener(panel.SkipButtonClick);
			UIButton submit = Wiring.Fill(Wiring.Create<UIButton>("SurveySubmitButton", panel.m_surveyControls.transform));
			submit.m_buttonComponent.onClick.AddListener(panel.SubmitButtonClick);
		}
	}
	public static partial class Units
	{
		// A tower's ability (its StructureUnit.m_abil), cast at night: a worker activates it for a quarter second, then it fires
		// (range 0: no limit); then it cools down.
		static AbilCommand Abil(StructureUnit unit, TargetTypes target, float cooldown, float range)
		{
			AbilCommand abil = Child(unit, "Ability").gameObject.AddComponent<AbilCommand>();
			abil.m_tooltip = "";
			abil.m_caster = unit;
			abil.m_targetType = target;
			abil.m_targetingCursor = CursorTypes.normal;
			abil.m_cooldown = (FixedPoint)cooldown;
			abil.m_activationDuration = (FixedPoint)0.25f;
			abil.m_range = (FixedPoint)range;
			unit.m_abil = abil;
			return abil;
		}
	}

	// Stands for the spawn preview wave prefab's persistent click listener, which Unity keeps in each clone.
	public class SpawnPreviewWaveListener : MonoBehaviour
	{
		void Awake()
		{
			SpawnPreviewWave wave = GetComponent<SpawnPreviewWave>();
			wave.m_spawnButton.m_buttonComponent.onClick.AddListener(wave.SpawnPreviewWaveButtonClick);
		}
	}
}
