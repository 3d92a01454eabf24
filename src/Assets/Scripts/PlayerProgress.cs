/*
 * Keeps the player's saved progress in one static protobuf record, m_instance, which is read from
 * a file under Application.persistentDataPath and written back whole by Save. Load must run before
 * any other static member, because each of them reads m_instance and it starts out null. The
 * instance fields and constructor hold the older serializable form of the same data.
 * ConvertToProto copies that form into a PlayerProgressProto, and ProtoIO uses it when a protobuf
 * read fails. Getters return stored values, or defaults for unknown keys, and each method that
 * changes m_instance then calls Save.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class PlayerProgress
{
	/// <summary>
	/// Load compares the stored version against ProgressVersion.beta, which is the value the
	/// constructor sets here.
	/// </summary>
	public ProgressVersion m_version;
	public int m_tutorialLevelsCompleted;
	public bool m_hasSeenWorldMapTutorial;
	public bool m_hasSeenEndOfAlphaPopup;
	public bool m_hasSeenEndOfEAPopup;
	public bool m_clickedOnFirstSpice;
	public bool m_foundFirstSpice;
	/// <summary>
	/// Keyed by level ID; ConvertToProto turns each value into its proto with that value's own
	/// ConvertToProto.
	/// </summary>
	public Dictionary<string, LevelProgress> m_normalLevelProgress = new Dictionary<string, LevelProgress>();
	public Dictionary<string, LevelProgress> m_hardLevelProgress = new Dictionary<string, LevelProgress>();
	public bool m_almanacUnlocked = true;
	public int m_almanacUseCount;
	public List<string> m_unlockedTowerPages = new List<string>();
	public List<string> m_unlockedCreepPages = new List<string>();
	public List<string> m_creepPagesViewed = new List<string>();
	public bool m_hasUploadedHardwareInfo;
	public string m_lastLevel = String.Empty;
	public bool m_unlockHardMode;
	public int m_placeTheCakeHintCount;
	public string m_uuid = String.Empty;
	public string m_vanityName = String.Empty;
	public Dictionary<string, bool> m_surveyTakenForLevel = new Dictionary<string, bool>();
	public bool m_hidePostLevelSurvey;

	/// <summary>
	/// Gives every field its first-run value and gets a new user ID from GenerateUserID, so
	/// constructing an instance calls SteamManager.
	/// </summary>
	public PlayerProgress()
	{
		m_version = ProgressVersion.beta;
		m_tutorialLevelsCompleted = 0;
		m_hasSeenWorldMapTutorial = false;
		m_hasSeenEndOfAlphaPopup = false;
		m_hasSeenEndOfEAPopup = false;
		m_clickedOnFirstSpice = false;
		m_foundFirstSpice = false;

		m_normalLevelProgress = new Dictionary<string, LevelProgress>();
		m_hardLevelProgress = new Dictionary<string, LevelProgress>();

		m_almanacUnlocked = true;
		m_almanacUseCount = 0;
		m_unlockedTowerPages = new List<string>();
		m_unlockedCreepPages = new List<string>();
		m_creepPagesViewed = new List<string>();

		m_hasUploadedHardwareInfo = false;

		m_lastLevel = String.Empty;

		m_unlockHardMode = false;

		m_placeTheCakeHintCount = 0;

		m_uuid = GenerateUserID();

		m_vanityName = String.Empty;

		m_surveyTakenForLevel = new Dictionary<string, bool>();
		m_hidePostLevelSurvey = false;
	}

	/// <summary>
	/// Builds the protobuf form field by field: scalar and list fields are assigned directly, while
	/// normal-level entries are converted one at a time.
	/// </summary>
	public ProtoClasses.PlayerProgressProto ConvertToProto()
	{
		ProtoClasses.PlayerProgressProto playerProgressProto = new ProtoClasses.PlayerProgressProto();
		playerProgressProto.m_version = (int)m_version;
		playerProgressProto.m_tutorialLevelsCompleted = m_tutorialLevelsCompleted;
		playerProgressProto.m_hasSeenWorldMapTutorial = m_hasSeenWorldMapTutorial;
		playerProgressProto.m_hasSeenEndOfAlphaPopup = m_hasSeenEndOfAlphaPopup;
		playerProgressProto.m_hasSeenEndOfEAPopup = m_hasSeenEndOfEAPopup;
		playerProgressProto.m_clickedOnFirstSpice = m_clickedOnFirstSpice;
		playerProgressProto.m_foundFirstSpice = m_foundFirstSpice;

		//Add Normal Level Progress
		foreach(KeyValuePair<string, LevelProgress> entry in m_normalLevelProgress)
		{
			playerProgressProto.m_normalLevelProgress[entry.Key] = entry.Value.ConvertToProto();
		}


		playerProgressProto.m_almanacUseCount = m_almanacUseCount;
		playerProgressProto.m_unlockedTowerPages = m_unlockedTowerPages;
		playerProgressProto.m_unlockedCreepPages = m_unlockedCreepPages;
		playerProgressProto.m_creepPagesViewed = m_creepPagesViewed;
		playerProgressProto.m_hasUploadedHardwareInfo = m_hasUploadedHardwareInfo;
		playerProgressProto.m_lastLevel = m_lastLevel;
		playerProgressProto.m_placeTheCakeHintCount = m_placeTheCakeHintCount;
		playerProgressProto.m_uuid = m_uuid;
		playerProgressProto.m_vanityName = m_vanityName;
		playerProgressProto.m_surveyTakenForLevel = m_surveyTakenForLevel;
		playerProgressProto.m_hidePostLevelSurvey = m_hidePostLevelSurvey;
		return playerProgressProto;
	}

	/// <summary>
	/// Writes all of m_instance and replaces the previous file. The name gets a leading slash
	/// because ProtoIO joins directory and file name by plain concatenation.
	/// </summary>
	static void Save()
	{
		ProtoIO.SaveObjectToFile(m_instance, Application.persistentDataPath, "/" + GameConstants.C_PROGRESS_FILE);
	}
	
	public static void Load()
	{
		// A missing file gives null here. On PC, a file that protobuf cannot parse may come back
		// as the converted older format.
		m_instance = ProtoIO.LoadObjectFromFile<ProtoClasses.PlayerProgressProto>(Application.persistentDataPath, "/" + GameConstants.C_PROGRESS_FILE);

		if( m_instance == null )
		{
			m_instance = new ProtoClasses.PlayerProgressProto();
		}

		// A record older than beta is thrown away and replaced by a fresh default; it is not
		// migrated.
		if( m_instance.m_version < (int)ProgressVersion.beta )
		{
			m_instance = new ProtoClasses.PlayerProgressProto();
		}

		// A new record and a record saved without an ID both get an ID here, so GetUserID has a
		// generated value from then on.
		if(m_instance.m_uuid == String.Empty)
		{
			m_instance.m_uuid = GenerateUserID();
		}

		// Saving at once writes back any reset or newly generated ID, so the next launch reads the
		// same ID.
		Save();
	}
	
	public static int GetTutorialLevelsCompleted()
	{
		return m_instance.m_tutorialLevelsCompleted;
	}
	
	public static void SetTutorialLevelComplete()
	{
		// This counts calls rather than naming levels, so calling it twice for the same level adds
		// two.
		m_instance.m_tutorialLevelsCompleted++;
		Save();
	}

	/// <summary>
	/// A level with no record reports 0. Only the normal-mode map is read.
	/// </summary>
	public static int GetVictoryLevelForLevel(string levelID)
	{
		Dictionary<string, ProtoClasses.LevelProgressProto> levelProgress = m_instance.m_normalLevelProgress;
		
		if(!levelProgress.ContainsKey(levelID))
		{
			return 0;
		}
		
		return levelProgress[levelID].m_victoryLevel;
	}

	/// <summary>
	/// Counts the listed levels whose stored victory level equals C_MAX_VIC_LEVEL. Unrecorded IDs
	/// are skipped, and an ID that appears twice in the list is counted twice. Example: for IDs a,
	/// b, a, with a at max and b below it, the result is 2.
	/// </summary>
	public static int GetNoTouchingCountForLevels(List<string> levelIDs)
	{
		int count = 0;
		for (int i = 0; i < levelIDs.Count; ++i)
		{
			if (!m_instance.m_normalLevelProgress.ContainsKey(levelIDs [i]))
			{
				continue;			
			}
			if (m_instance.m_normalLevelProgress[levelIDs [i]].m_victoryLevel != GameConstants.C_MAX_VIC_LEVEL)
			{
				continue;
			}
			count++;
		}
		return count;
	}

	public static int GetSpiceCollectedForLevel(string levelID)
	{
		Dictionary<string, ProtoClasses.LevelProgressProto> levelProgress = m_instance.m_normalLevelProgress;
		
		if(!levelProgress.ContainsKey(levelID))
		{
			return 0;
		}
		
		return levelProgress[levelID].m_spiceCollected;
	}

	/// <summary>
	/// Sums spice over recorded levels whose LevelData from GameSystem tests true and has
	/// m_countsTowardsSpiceAchievement set. Levels without such data add nothing.
	/// </summary>
	public static int GetSpiceCollectedTotal()
	{
		int total = 0;
		foreach(KeyValuePair<string, ProtoClasses.LevelProgressProto> entry in m_instance.m_normalLevelProgress)
		{
			LevelData levelData = GameSystem.Get().GetLevelData(entry.Key);
			if(levelData && levelData.m_countsTowardsSpiceAchievement)
			{
				total += entry.Value.m_spiceCollected;
			}
		}

		return total;
	}

	/// <summary>
	/// An unrecorded level returns 0. Otherwise Cake.CakeDamageStateIndex maps the stored max and
	/// end HP onto numDamageStates states.
	/// </summary>
	public static int GetCakeDamageStateIndexForLevel(string levelID, int numDamageStates)
	{
		Dictionary<string, ProtoClasses.LevelProgressProto> levelProgress = m_instance.m_normalLevelProgress;
		
		if(!levelProgress.ContainsKey(levelID))
		{
			return 0;
		}
		
		return Cake.CakeDamageStateIndex(levelProgress[levelID].m_cakeMaxHP, levelProgress[levelID].m_cakeEndHP, numDamageStates);
	}

	/// <summary>
	/// Merges a finished attempt into the stored record by keeping the higher of the old and new
	/// value for each stat, so a worse replay never lowers saved progress.
	/// </summary>
	public static void SaveLevelProgress(string levelID, int victoryLevel, int cakeMaxHP, int cakeEndHP, int spiceCollected)
	{
		//Check to make sure the level ID is in our list
		Dictionary<string, ProtoClasses.LevelProgressProto> levelProgress = m_instance.m_normalLevelProgress;
		
		if(!levelProgress.ContainsKey(levelID))
		{
			// A new record starts from the proto's defaults, and the Max calls below compare
			// against those.
			levelProgress[levelID] = new ProtoClasses.LevelProgressProto();
		}
			
		// The reported victory level is clamped into the valid range before it is compared.
		// Example: stored 2 and reported 1 keeps 2, and a reported value above C_MAX_VIC_LEVEL is
		// stored as C_MAX_VIC_LEVEL.
		levelProgress[levelID].m_victoryLevel = Mathf.Max(Mathf.Clamp(victoryLevel, GameConstants.C_MIN_VIC_LEVEL, GameConstants.C_MAX_VIC_LEVEL), levelProgress[levelID].m_victoryLevel );
		// Max HP and end HP are maxed separately, so the stored pair can come from different
		// attempts.
		levelProgress[levelID].m_cakeMaxHP = Mathf.Max(cakeMaxHP, levelProgress[levelID].m_cakeMaxHP);
		levelProgress[levelID].m_cakeEndHP = Mathf.Max(cakeEndHP, levelProgress[levelID].m_cakeEndHP);
		levelProgress[levelID].m_spiceCollected = Mathf.Max(spiceCollected, levelProgress[levelID].m_spiceCollected);
		
		Save();
	}
	
	/// <summary>
	/// Clears normal-level results, the alpha-popup and hardware-upload flags, and the almanac page
	/// lists. It keeps tutorial state, user ID, vanity name and survey settings.
	/// </summary>
	public static void ResetProgress()
	{
		m_instance.m_normalLevelProgress = new Dictionary<string, ProtoClasses.LevelProgressProto>();
		m_instance.m_hasSeenEndOfAlphaPopup = false;
		m_instance.m_hasUploadedHardwareInfo = false;

		m_instance.m_unlockedTowerPages.Clear();
		m_instance.m_unlockedCreepPages.Clear();
		m_instance.m_creepPagesViewed.Clear();
		
		Save();
	}
	
	/// <summary>
	/// Replaces the whole record, so every flag and counter goes back to the proto's defaults, and
	/// a new user ID is issued.
	/// </summary>
	public static void DemoReset()
	{
		m_instance = new ProtoClasses.PlayerProgressProto();
		m_instance.m_uuid = GenerateUserID();
		Save();
	}

	/// <summary>
	/// m_clickedOnFirstSpice is left as it is by this reset.
	/// </summary>
	public static void ResetTutorial()
	{
		m_instance.m_tutorialLevelsCompleted = 0;
		m_instance.m_hasSeenWorldMapTutorial = false;
		m_instance.m_foundFirstSpice = false;
		m_instance.m_placeTheCakeHintCount = 0;
		
		Save();
	}
	
	public static void FinishTutorial()
	{
		// Marks the tutorial as done by setting the count to the size of GameSystem's tutorial
		// level list.
		m_instance.m_tutorialLevelsCompleted = GameSystem.Get().m_tutorialLevels.Count;
		m_instance.m_hasSeenWorldMapTutorial = true;
		m_instance.m_foundFirstSpice = true;
		
		Save();
	}

	public static bool HasClickedOnFirstSpice()
	{
		return m_instance.m_clickedOnFirstSpice;
	}

	public static void SetClickedOnFirstSpice()
	{
		m_instance.m_clickedOnFirstSpice = true;
		Save();
	}

	public static bool HasFoundFirstSpice()
	{
		return m_instance.m_foundFirstSpice;
	}

	public static void SetFoundFirstSpice()
	{
		m_instance.m_foundFirstSpice = true;
		Save();
	}

	public static bool HasSeenWormGotAwayTutorial()
	{
		return m_instance.m_hasSeenWormGotAwayTutorial;
	}
	
	public static void SetHasSeenWormGotAwayTutorial()
	{
		m_instance.m_hasSeenWormGotAwayTutorial = true;
		Save();
	}
	
	public static bool HasSeenWorldMapTutorial()
	{
		return m_instance.m_hasSeenWorldMapTutorial;
	}
	
	public static void SetHasSeenWorldMapTutorial()
	{
		m_instance.m_hasSeenWorldMapTutorial = true;
		Save();
	}
	
	/// <summary>
	/// Backed by the early-access popup flag, not the alpha-popup flag that ResetProgress clears.
	/// </summary>
	public static bool HasSeenEndOfGamePopup()
	{
		return m_instance.m_hasSeenEndOfEAPopup;
	}
	
	public static void SetHasSeenEndOfGamePopup()
	{
		m_instance.m_hasSeenEndOfEAPopup = true;
		Save();
	}
	
	public static void IncrementAlmanacUsage()
	{
		m_instance.m_almanacUseCount++;
		Save();
	}

	public static void ClearAlmanacUsage()
	{
		m_instance.m_almanacUseCount = 0;
		Save();
	}
	
	public static int GetAlamanacUsage()
	{
		return m_instance.m_almanacUseCount;
	}
	
	/// <summary>
	/// Saves only when the page is new, so a repeat unlock leaves both the list and the file
	/// unchanged.
	/// </summary>
	public static void UnlockTowerPage(string pageID)
	{
		if(!m_instance.m_unlockedTowerPages.Contains(pageID))
		{
			m_instance.m_unlockedTowerPages.Add(pageID);
			Save();
		}
	}

	public static void UnlockCreepPage(string pageID)
	{
		if(!m_instance.m_unlockedCreepPages.Contains(pageID))
		{
			m_instance.m_unlockedCreepPages.Add(pageID);
			Save();
		}
	}
	
	public static bool TowerPageUnlocked(string pageID)
	{
		return m_instance.m_unlockedTowerPages.Contains(pageID);
	}

	public static bool CreepPageUnlocked(string pageID)
	{
		return m_instance.m_unlockedCreepPages.Contains(pageID);
	}
	
	/// <summary>
	/// Appends even when the page is already listed. HasCreepPageBeenViewed only tests membership,
	/// so repeats do not change its answer.
	/// </summary>
	public static void SetCreepPageViewed(string pageID)
	{
		m_instance.m_creepPagesViewed.Add(pageID);
		Save();
	}
	
	public static bool HasCreepPageBeenViewed(string pageID)
	{
		return m_instance.m_creepPagesViewed.Contains(pageID);
	}

	public static void SetHasUploadedHardwareInfo()
	{
		m_instance.m_hasUploadedHardwareInfo = true;
		Save();
	}

	public static bool HasUploadedHardwareInfo()
	{
		return m_instance.m_hasUploadedHardwareInfo;
	}

	public static void SetLastLevel(string levelID)
	{
		m_instance.m_lastLevel = levelID;
		Save();
	}

	public static string GetLastLevel()
	{
		return m_instance.m_lastLevel;
	}

	public static void IncrementPlaceCakeHintCount()
	{
		m_instance.m_placeTheCakeHintCount++;
		Save();
	}

	public static int PlaceCakeHintCount()
	{
		return m_instance.m_placeTheCakeHintCount;
	}

	/// <summary>
	/// Uses the Steam ID when SteamManager returns one, and otherwise a random GUID string.
	/// </summary>
	static string GenerateUserID()
	{
		string steamID = SteamManager.GetUniqueSteamID();
		if(steamID != null)
		{
			return steamID;
		}
		
		return Guid.NewGuid().ToString();
	}

	public static string GetUserID()
	{
		return m_instance.m_uuid;
	}

	public static void SetVanityName(string name)
	{
		m_instance.m_vanityName = name;
		Save();
	}

	public static string GetVanityName()
	{
		return m_instance.m_vanityName;
	}
	
	/// <summary>
	/// Turns surveys back on and forgets which levels have already been answered.
	/// </summary>
	public static void ResetPostLevelSurveys()
	{
		m_instance.m_hidePostLevelSurvey = false;
		m_instance.m_surveyTakenForLevel = new Dictionary<string, bool>();
		Save();
	}
	
	public static void SetPostLevelSurveysEnabled(bool enabled)
	{
		// Stored inverted as a hide flag, so the default of false means surveys are shown.
		m_instance.m_hidePostLevelSurvey = !enabled;
		Save();
	}

	public static void CompletePostLevelSurvey(string level)
	{
		m_instance.m_surveyTakenForLevel[level] = true;
		Save();
	}
	
	/// <summary>
	/// A global hide overrides everything; otherwise a level shows its survey until
	/// CompletePostLevelSurvey marks it. Example: hide false with no entry gives true, and hide
	/// false with entry true gives false.
	/// </summary>
	public static bool PostLevelSurveyEnabledForLevel(string level)
	{
		if(!m_instance.m_surveyTakenForLevel.ContainsKey(level))
		{
			return !m_instance.m_hidePostLevelSurvey;
		}
		return !m_instance.m_hidePostLevelSurvey && !m_instance.m_surveyTakenForLevel[level];
	}
	
	public static void SetResumeActiveForLevel(string level, bool active)
	{
		m_instance.m_resumeActiveForLevel[level] = active;
		Save();
	}
	
	/// <summary>
	/// A level that was never set reports false.
	/// </summary>
	public static bool GetResumeActiveForLevel(string level)
	{
		if(!m_instance.m_resumeActiveForLevel.ContainsKey(level))
		{
			return false;
		}
		return m_instance.m_resumeActiveForLevel[level];
	}
	
	/// <summary>
	/// Saves only on the first change from false to true; later calls do nothing.
	/// </summary>
	public static void SetHasChopped()
	{
		if(!m_instance.m_hasChopped)
		{
			m_instance.m_hasChopped = true;
			Save();
		}
	}
	
	public static bool GetHasChopped()
	{
		return m_instance.m_hasChopped;
	}
	
	public static void SetHasSeenNewChallengeLevelsTutorial()
	{
		if(!m_instance.m_hasSeenNewChallengeLevelsTutorial)
		{
			m_instance.m_hasSeenNewChallengeLevelsTutorial = true;
			Save();
		}
	}
	
	public static bool GetHasSeenNewChallengeLevelsTutorial()
	{
		return m_instance.m_hasSeenNewChallengeLevelsTutorial;
	}
	
	/// <summary>
	/// The record shared by every static method. It is null until Load runs, and Load and DemoReset
	/// replace it whole.
	/// </summary>
	static ProtoClasses.PlayerProgressProto m_instance;
}
