// The start: the master scene's settings, almanac, credits and external link panels as the scene's inspector sets them
// (listeners of toggles, sliders, dropdowns and of buttons without a field, label texts as game string paths, almanac pages, credits people).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace UnityPlayer
{
	public static class MasterPanels
	{
		public static List<TowerAlmanacData> s_towerPages;
		public static List<CreepAlmanacData> s_creepPages;
		public static List<CreditsPersonData> s_creditsPeople;

		public static void Wire(UISystem ui)
		{
			WireSettings(ui.m_settingsPanel);
			WireAlmanac(ui.m_almanacPanel);
			WireCredits(ui.m_creditsPanel);
			WireExternalLink(ui.m_externalLinkPanel);
		}

		// The world map's settings button (the almanac button is a field of the panel).
		public static void WireWorldMap(WorldMapPanel panel)
		{
			Button(panel, "WorldMapSettingsButton", "UI/SettingsPanel/Title", panel.SettingsButtonClicked);
		}

		static void WireSettings(SettingsPanel panel)
		{
			Label(panel, "TitleLabel", "UI/SettingsPanel/Title");
			panel.m_resolutionsLabel.m_textComponent.text = "UI/SettingsPanel/Resolution";
			panel.m_qualityLabel.m_textComponent.text = "UI/SettingsPanel/Quality";
			Label(panel, "LanguageLabel", "UI/SettingsPanel/Language");
			Label(panel, "SoundEffectsLabel", "UI/SettingsPanel/SoundEffects");
			Label(panel, "MusicLabel", "UI/SettingsPanel/Music");
			ButtonLabel(panel.m_applyButton, "UI/SettingsPanel/Apply");
			ButtonLabel(panel.m_restartLevelButton, "UI/SettingsPanel/Restart");
			ButtonLabel(panel.m_returnToMapButton, "UI/SettingsPanel/ReturnToMap");
			ButtonLabel(panel.m_exitToDesktopButton, "UI/SettingsPanel/Quit");

			panel.m_resolutionsDropdown.m_dropdown.onValueChanged.AddListener(i => panel.ResolutionsDropdownValueChanged());
			panel.m_qualityDropdown.m_dropdown.onValueChanged.AddListener(i => panel.QualityDropdownValueChanged());
			panel.m_fullscreenCheckbox.m_toggle.onValueChanged.AddListener(b => panel.FullscreenCheckboxValueChanged());
			panel.m_languageDropdown.m_dropdown.onValueChanged.AddListener(i => panel.LanguageDropdownChanged());
			panel.m_fxVolumeSlider.m_slider.onValueChanged.AddListener(f => panel.FXVolumeSliderValueChanged());
			panel.m_fxOnCheckbox.m_toggle.onValueChanged.AddListener(b => panel.FXOnCheckboxValueChanged());
			panel.m_musicVolumeSlider.m_slider.onValueChanged.AddListener(f => panel.MusicVolumeSliderValueChanged());
			panel.m_musicOnCheckbox.m_toggle.onValueChanged.AddListener(b => panel.MusicOnCheckboxValueChanged());
			panel.m_exitToDesktopButton.m_buttonComponent.onClick.AddListener(panel.QuitButtonClicked);
			Button(panel, "SettingsCreditsButton", "UI/SettingsPanel/Credits", panel.CreditsButtonClick);
		}

		static void WireAlmanac(AlmanacPanel panel)
		{
			panel.m_variableRangeString = "UI/AlmanacPanel/VariableRange";
			// each tower's page with the creeps (their swarm patterns) it is most effective against
			s_towerPages = new List<TowerAlmanacData>
			{
				TowerPage("Strawberry", false, "Ant1"),
				TowerPage("Frosting", true, "Spider", "Ant2"),
				TowerPage("Watermelon", true, "Ant2"),
				TowerPage("Cleaver", false, "Worm"),
				TowerPage("Carrot", false, "Spider"),
				TowerPage("RollingPin", false, "Ant1", "Worm"),
			};
			s_creepPages = new List<CreepAlmanacData>
			{
				CreepPage("Ant"),
				CreepPage("Worm"),
				CreepPage("Spider"),
			};
			panel.m_towerPageOrder = new List<TowerAlmanacData>(s_towerPages);
			panel.m_creepPageOrder = new List<CreepAlmanacData>(s_creepPages);
			// a tower's page and the creeps' pages show and hide with their parts
			Under(panel.m_towerPanel, panel.m_towerNameLabel, panel.m_towerImage, panel.m_towerDPSValueLabel, panel.m_towerRangeValueLabel, panel.m_towerPerTargetHitLabel,
				panel.m_towerDescriptionLabel, panel.m_towerAbilityImage, panel.m_towerAbilityDescriptionLabel, panel.m_towerUpgrade1NameLabel, panel.m_towerUpgrade1Image,
				panel.m_towerUpgrade1DescriptionLabel, panel.m_towerUpgrade2NameLabel, panel.m_towerUpgrade2Image, panel.m_towerUpgrade2DescriptionLabel,
				panel.m_mostEffectiveAgainstLabel, panel.m_mostEffectiveAgainstBacking, panel.m_creepListStartPosition);
			Under(panel.m_creepPanel, panel.m_creepPage1, panel.m_creepPage2);
			Label(panel.m_towerPanel, "DPSLabel", "UI/AlmanacPanel/DPS");
			Label(panel.m_towerPanel, "RangeLabel", "UI/AlmanacPanel/Range");
			panel.m_mostEffectiveAgainstLabel.m_textComponent.text = "UI/AlmanacPanel/MostEffectiveAgainst";
			// a creep of that list: its button opens the creep's page, as a spawn preview's does
			panel.m_creepListPrefab = PlayerLoop.BuildAsset(() =>
			{
				UIButton button = Wiring.Create<UIButton>("CreepListItem", null);
				SpawnPreviewWave wave = button.gameObject.AddComponent<SpawnPreviewWave>();
				wave.m_spawnButton = button;
				Levels.SpawnPreviewWave(wave);
				Wiring.Fill(button).gameObject.AddComponent<SpawnPreviewWaveListener>();
				return button;
			});
			Button(panel, "AlmanacTowersButton", "UI/AlmanacPanel/Towers", panel.TowersButtonClicked);
			Button(panel, "AlmanacCreepsButton", "UI/AlmanacPanel/Creeps", panel.CreepsButtonClicked);
			Button(panel, "AlmanacCloseButton", "UI/Close", panel.CloseButtonClicked);
		}

		// A tower's page, of the game's unit prefab of that id.
		static TowerAlmanacData TowerPage(string id, bool splash, params string[] mostEffectiveAgainst)
		{
			TowerAlmanacData page = ScriptableObject.CreateInstance<TowerAlmanacData>();
			page.name = id;
			Tower tower = Units.Prefab<Tower>(id);
			tower.m_structureUnit.m_almanacPage = page;
			page.m_tower = tower;
			page.m_name = "Almanac/" + id + "/Name";
			page.m_description = "Almanac/" + id + "/Description";
			page.m_splashDamage = splash;
			page.m_abilityDescription = "Almanac/" + id + "/Ability";
			page.m_upgrade1Name = "Almanac/" + id + "/Upgrade1";
			page.m_upgrade1Description = "Almanac/" + id + "/Upgrade1Description";
			page.m_upgrade2Name = "Almanac/" + id + "/Upgrade2";
			page.m_upgrade2Description = "Almanac/" + id + "/Upgrade2Description";
			foreach (string swarm in mostEffectiveAgainst)
			{
				page.m_mostEffectiveAgainstList.Add(UnityEngine.Resources.Load<SwarmPattern>(Units.C_SWARM_PATTERNS + swarm));
			}
			return page;
		}

		// A creep's page, of the game's unit prefab of that id, which shows the creep's description.
		static CreepAlmanacData CreepPage(string id)
		{
			CreepAlmanacData page = ScriptableObject.CreateInstance<CreepAlmanacData>();
			page.name = id;
			EnemyUnit creep = Units.Prefab<EnemyUnit>(id);
			creep.m_almanacPage = page;
			creep.m_description = "Almanac/" + id + "/Description";
			page.m_creep = creep;
			return page;
		}

		static void WireCredits(CreditsPanel panel)
		{
			s_creditsPeople = new List<CreditsPersonData>
			{
				Person("Alex Baker", "Credits/Person1/Bio", new WebLink { type = WebLinkType.website, link = "example.com" }, new WebLink { type = WebLinkType.twitter, link = "example" }),
				Person("Sam Frosting", "Credits/Person2/Bio", new WebLink { type = WebLinkType.instagram, link = "example" }),
			};
			for (int i = 0; i < s_creditsPeople.Count; i++)
			{
				CreditsPersonData person = s_creditsPeople[i];
				Button(panel.m_creditsExplorerPanel, "CreditsContributor" + (i + 1), person.personName, () => panel.ContributorButtonClick(person));
			}
			// a contributor's name, picture and bio are on the contributor's page
			Under(panel.m_contributorPanel, panel.m_contributorNameLabel, panel.m_contributorImage, panel.m_contributorBioLabel);
			Button(panel.m_creditsExplorerPanel, "AttributionsButton", "UI/CreditsPanel/Attributions", panel.AttributionsButtonClick);
			Button(panel.m_contributorPanel, "ContributorBackButton", "UI/CreditsPanel/Back", panel.BackButtonClick);
			Button(panel.m_attributionsPanel, "AttributionsBackButton", "UI/CreditsPanel/Back", panel.BackButtonClick);
			Label(panel.m_attributionsPanel, "AttributionsLabel", "UI/CreditsPanel/AttributionsText");
			Button(panel, "CreditsCloseButton", "UI/Close", () => panel.SetVisible(false));
			panel.m_webLinkButtons = new List<UIWebLinkLabelButton>();
			for (int i = 1; i <= 3; i++)
			{
				UIWebLinkLabelButton link = Wiring.Create<UIWebLinkLabelButton>("CreditsWebLink" + i, panel.m_contributorPanel.transform);
				link.m_defaultLink = new WebLink { type = WebLinkType.none, link = "" };
				Wiring.Fill(link);
				link.m_buttonComponent.onClick.AddListener(link.OnClick);
				panel.m_webLinkButtons.Add(link);
			}
			// the explorer shows first; a contributor's page and the attributions open from it
			panel.m_contributorPanel.m_visible = false;
			panel.m_attributionsPanel.m_visible = false;
		}

		static CreditsPersonData Person(string name, string bio, params WebLink[] links)
		{
			CreditsPersonData person = ScriptableObject.CreateInstance<CreditsPersonData>();
			person.name = name;
			person.personName = name;
			person.bioString = bio;
			person.webLinks = new List<WebLink>(links);
			return person;
		}

		static void WireExternalLink(ExternalLinkPanel panel)
		{
			Label(panel, "TitleLabel", "UI/ExternalLinkPanel/Title");
			Button(panel, "ExternalLinkOkButton", "UI/ExternalLinkPanel/Ok", panel.OkButtonClick);
			Button(panel, "ExternalLinkCancelButton", "UI/ExternalLinkPanel/Cancel", () => panel.SetVisible(false));
		}

		// A label whose text is a game string path: it shows that string from its Start and after a language change.
		static UILabel Label(Component parent, string name, string path)
		{
			UILabel label = Wiring.Fill(Wiring.Create<UILabel>(name, parent.transform));
			label.m_textComponent.text = path;
			return label;
		}

		// Parts of a panel filled under it that the scene has under the part that shows and hides them.
		static void Under(Component part, params Component[] children)
		{
			foreach (Component child in children)
			{
				child.transform.SetParent(part.transform, false);
			}
		}

		static void ButtonLabel(UIButton button, string path)
		{
			button.m_buttonLabel.m_textComponent.text = path;
		}

		// A button the scene wires in the inspector, without a field of its panel: clicked by its (unique) name.
		static UIButton Button(Component parent, string name, string path, UnityAction onClick)
		{
			UIButton button = Wiring.Fill(Wiring.Create<UIButton>(name, parent.transform));
			ButtonLabel(button, path);
			button.m_buttonComponent.onClick.AddListener(onClick);
			return button;
		}
	}
}
