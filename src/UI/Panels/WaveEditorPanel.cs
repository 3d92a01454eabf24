/*
 * Edits each level's enemy spawn schedule in a working copy and writes it back to the level and to
 * an XML file. LoadSpawnDataFromLevel copies each spawn point's nights into m_spawnNightArrays,
 * indexed [spawn point][night], with m_spawnPointNames kept in the same order. The spawn point
 * list, night slider, edit boxes and per-wave WaveConfig panels then change that copy, and
 * RedrawPanel rebuilds the stats and wave panels after each change. Hiding the panel pushes the
 * copy into the level and saves the XML, but only while the copy still matches the active level.
 * m_controlsEnabled is cleared while code sets widget values, so the change handlers ignore those
 * updates.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Xml;

public class WaveEditorPanel : UIControl
{
	public WaveConfig m_waveConfigPrefab = null;
	public SpawnPointList m_spawnPointsList = null;
	public UIEditBox m_nightEdit = null;
	public UISlider m_nightSlider = null;
	public UILabel m_totalStrValueLabel = null;
	public UILabel m_avgStrPerSecValueLabel = null;
	public UILabel m_spawnDurationValueLabel = null;
	public UILabel m_strPerGoldValueLabel = null;
	public UILabel m_strPerSPerGoldValueLabel = null;
	public UILabel m_totalGoldValueLabel = null;
	public UIEditBox m_waveCountEdit = null;
	public Transform m_waveConfigContentPanel = null;
	public UILabel m_waveDurationLabel = null;
	
	/// <summary>
	/// Number of nights, taken from level.m_dayCount; the night slider and edit box range from 1 to
	/// this value.
	/// </summary>
	private int m_nightIndexCount = 0;
	/// <summary>
	/// Zero-based, while the UI shows it one-based: index 0 is displayed as night 1.
	/// </summary>
	private int m_currentNightArrayIndex = 0;
	private bool m_controlsEnabled = true;
	/// <summary>
	/// Id of the level the copy was loaded from, compared by ValidateSpawnPointsMatchCurrentLevel.
	/// </summary>
	private string m_currentLevelName = string.Empty;
	private List<WaveConfig> m_waveConfigPanels = new List<WaveConfig>();
	/// <summary>
	/// -1 means no spawn point is selected; wave count editing then returns early and RedrawPanel
	/// shows no wave panels.
	/// </summary>
	private int m_selectedSpawnPoint = -1;
	private List<string> m_spawnPointNames = new List<string>();
	/// <summary>
	/// The outer index matches level.m_spawnPoints; PushSpawnDataToLevel relies on this when it
	/// writes entry i to spawn point i.
	/// </summary>
	private List<List<SpawnNight> > m_spawnNightArrays = new List<List<SpawnNight> >();
	
	public void LoadSpawnDataFromLevel()
	{
		if (!GameSystem.Get().m_levelLoaded) {
			return;
		}
		Level level = Level.Get ();

		// Cleared while the slider and edit box are set below, so NightEditConfirm and
		// NightSliderValueChanged return early if these setters fire them.
		m_controlsEnabled = false;
		
		m_nightIndexCount = level.m_dayCount;
		m_currentNightArrayIndex = 0;
		
		m_spawnNightArrays.Clear();
		m_spawnPointNames = new List<string>();
		for (int i = 0; i < level.m_spawnPoints.Count; i++) 
		{
			SpawnPoint spawnPoint = level.m_spawnPoints[i];
			m_spawnNightArrays.Add(spawnPoint.CopySpawnNights(m_nightIndexCount));
			m_spawnPointNames.Add(spawnPoint.name);
		}

		m_spawnPointsList.ClearList();
		m_spawnPointsList.PopulateList(m_spawnPointNames);
		// The selection is reset because an old index may not exist in the newly loaded level.
		m_selectedSpawnPoint = -1;
		
		m_spawnPointsList.m_selectedPointLabel.SetText(string.Empty);
		
		m_nightSlider.SetMinValue(1);
		m_nightSlider.SetMaxValue(m_nightIndexCount);
		m_nightSlider.SetCurrentValue(m_currentNightArrayIndex + 1);
		m_nightEdit.SetText(m_currentNightArrayIndex + 1);

		m_controlsEnabled = true;
		
		m_currentLevelName = GameSystem.Get().m_activeLevelID;
		RedrawPanel ();
	}
	
	public void PushSpawnDataToLevel()
	{
		if (!GameSystem.Get().m_levelLoaded) {
			return;
		}

		// The loop below indexes m_spawnNightArrays by the level's spawn point index, so pushing
		// requires the same level and the same spawn point count.
		if (!ValidateSpawnPointsMatchCurrentLevel()) {
			return;
		}
		
		Level mainLevel = Level.Get ();
		if (mainLevel == null) 
		{
			return;
		}
		
		for (int i = 0; i < mainLevel.m_spawnPoints.Count; i++) 
		{
			mainLevel.UpdateSpawnPointData(i, m_spawnNightArrays[i]);
		}
	}
	
	/// <summary>
	/// Returns true only when a level is loaded, the copy is non-empty, the active level id equals
	/// m_currentLevelName, and the spawn point counts are equal. Only the level id and the count
	/// are compared.
	/// </summary>
	private bool ValidateSpawnPointsMatchCurrentLevel()
	{
		if (!GameSystem.Get().m_levelLoaded) {
			return false;
		}
		int numSpawnPointsInPanel = m_spawnNightArrays.Count;
		// An empty copy counts as a mismatch, so a level without spawn points is reloaded on every
		// show and never saved on hide.
		if (numSpawnPointsInPanel == 0) 
		{
			return false;
		}
		
		if (GameSystem.Get().m_activeLevelID != m_currentLevelName) 
		{
			return false;
		}
		
		Level mainLevel = Level.Get ();
		if (mainLevel == null) 
		{
			return false;
		}
		
		int numSpawnPoints = mainLevel.m_spawnPoints.Count;
		if (numSpawnPoints != numSpawnPointsInPanel) 
		{
			return false;
		}
		return true;
	}
	
	public override void OnControlShow()
	{
		// Reloads only on a mismatch, so edits survive hiding and reshowing the panel within the
		// same level.
		if (!ValidateSpawnPointsMatchCurrentLevel()) 
		{
			LoadSpawnDataFromLevel();
		}
	}
	
	public override void OnControlHide()
	{
		// PushSpawnDataToLevel does its own validation; the second check guards the file write so
		// nothing is saved for a mismatched or unloaded level.
		PushSpawnDataToLevel();
		if (ValidateSpawnPointsMatchCurrentLevel()) {
			DumpDataToXMLFile();
		}
	}
	
	/// <summary>
	/// Receives edits from the WaveConfig panels that RedrawPanel creates with this panel as owner.
	/// It replaces the wave at waveConfig.m_waveID in the selected spawn point's current night with
	/// a fresh SpawnWave, converting both delays to game loops. It requires a selected spawn point.
	/// </summary>
	public void UpdateWaveData(WaveConfig waveConfig)
	{
		SpawnWave newWave = new SpawnWave();
		newWave.m_count = waveConfig.m_count;
		newWave.m_spawnDelayLoops = waveConfig.m_spawnDelay.ToGameLoops();
		newWave.m_waveDelayLoops = waveConfig.m_waveDelay.ToGameLoops();
		if (waveConfig.m_swarmPattern) {
			newWave.m_swarmPattern = waveConfig.m_swarmPattern.m_id;
		}
		else {
			// A missing pattern is stored as an empty id, which RedrawStats later reports as "no
			// swarm pattern" and counts as zero strength.
			newWave.m_swarmPattern = string.Empty;
		}
		
		int index = waveConfig.m_waveID;
		m_spawnNightArrays[m_selectedSpawnPoint][m_currentNightArrayIndex].m_waves[index] = newWave;
	}
	
	public void SpawnPointSelected(string spawnName)
	{
		// Names are matched exactly and the first match wins; an unknown name keeps the previous
		// selection.
		for (int i = 0; i < m_spawnPointNames.Count; i++)
		{
			if (m_spawnPointNames[i] == spawnName)
			{
				m_selectedSpawnPoint = i;
				break;
			}
		}
		
		RedrawPanel();
	}
	
	public void NightEditConfirm()
	{
		if (!m_controlsEnabled) {
			return;
		}
		int editValue = Util.IntParseFast(m_nightEdit.GetText ());
		// For example, typing 9 with 5 nights clamps to 5, and typing 0 clamps to 1; a clamped
		// value is written back into the edit box.
		int clampedValue = Mathf.Clamp(editValue, 1, m_nightIndexCount);
		
		m_controlsEnabled = false;
		if (editValue != clampedValue)
		{
			m_nightEdit.SetText(clampedValue);
		}
		m_nightSlider.SetCurrentValue(clampedValue);
		m_controlsEnabled = true;
		
		m_currentNightArrayIndex = clampedValue - 1;
		RedrawPanel();
	}
	
	public void NightSliderValueChanged()
	{
		if (!m_controlsEnabled) {
			return;
		}
		
		// The slider already limits values to 1..m_nightIndexCount, so no clamping is done here.
		int sliderValue = m_nightSlider.GetCurrentValue();
		
		m_controlsEnabled = false;
		m_nightEdit.SetText(sliderValue);
		m_controlsEnabled = true;
		
		m_currentNightArrayIndex = sliderValue - 1;
		RedrawPanel();
	}
	
	public void WaveCountEditConfirm()
	{
		if (!m_controlsEnabled || m_selectedSpawnPoint == -1) {
			return;
		}
		int editValue = Util.IntParseFast(m_waveCountEdit.GetText ());
		// Negative counts become 0, which leaves the night with no waves.
		int clampedValue = Mathf.Max (editValue, 0);
		
		if (editValue != clampedValue)
		{
			m_controlsEnabled = false;
			m_waveCountEdit.SetText(clampedValue);
			m_controlsEnabled = true;
		}
		
		List<SpawnWave> newWaveList = new List<SpawnWave>();
		SpawnNight currentNight = m_spawnNightArrays[m_selectedSpawnPoint][m_currentNightArrayIndex];
		// Resizing keeps existing waves up to the new count. For example, 3 waves resized to 5
		// keeps all 3 and appends 2 default waves, while resizing to 1 keeps only the first.
		int minWaveIndex = Mathf.Min(currentNight.m_waves.Count, clampedValue);
		for (int i = 0; i < minWaveIndex; i++)
		{
			newWaveList.Add(currentNight.m_waves[i]);
		}
		for (int i = minWaveIndex; i < clampedValue; i++)
		{
			newWaveList.Add(new SpawnWave());
		}
		
		m_spawnNightArrays[m_selectedSpawnPoint][m_currentNightArrayIndex].m_waves = newWaveList;
		RedrawPanel();
	}
	
	public void RedrawStats()
	{
		if (!GameSystem.Get().m_levelLoaded) {
			return;
		}
		
		// Strength is summed over every spawn point for the current night; duration is the longest
		// single spawn point's total.
		int strengthTotal = 0;
		FixedPoint maxSpawnDuration = 0;
		for (int i = 0; i < m_spawnNightArrays.Count; i++) 
		{
			SpawnNight spawnNight = m_spawnNightArrays[i][m_currentNightArrayIndex];
			int numWaves = spawnNight.m_waves.Count;
			
			FixedPoint spawnDuration = 0;
			for (int waveIndex = 0; waveIndex < numWaves; waveIndex++) 
			{
				SpawnWave spawnWave = spawnNight.m_waves[waveIndex];
				SwarmPattern swarmPattern = UnitSystem.Get().SwarmPatternFromId(spawnWave.m_swarmPattern);
				if (swarmPattern == null)
				{
					print ("no swarm pattern: " + spawnWave.m_swarmPattern);
				}
				else
				{
					// A wave with an unknown pattern still adds duration but no strength.
					strengthTotal += swarmPattern.StrengthRating() * spawnWave.m_count;
				}
				// Each wave adds spawnDelay × (count − 1) plus waveDelay. For example, count 4,
				// spawn delay 0.5s and wave delay 2s give 1.5 + 2 = 3.5s. The Max keeps a count of
				// 0 from subtracting time.
				spawnDuration += FixedPoint.GameLoopsToTime(spawnWave.m_spawnDelayLoops) * Mathf.Max(spawnWave.m_count - 1, 0);
				spawnDuration += FixedPoint.GameLoopsToTime(spawnWave.m_waveDelayLoops);
			}
			
			if (i == m_selectedSpawnPoint)
			{
				m_waveDurationLabel.SetText(spawnDuration.ToString() + "s");
			}
			
			maxSpawnDuration = FixedPoint.Max(maxSpawnDuration, spawnDuration);
		}
		
		m_totalStrValueLabel.SetText(strengthTotal);
		m_spawnDurationValueLabel.SetText(maxSpawnDuration);
		
		float avgStrPerSec = 0.0f;
		// With zero duration the rate stays 0 instead of dividing by zero.
		if (maxSpawnDuration > 0)
		{
			avgStrPerSec = (float)strengthTotal/(float)maxSpawnDuration;
		}
		m_avgStrPerSecValueLabel.SetText(avgStrPerSec);
		
		// Gold is cumulative from day 0 through the current night, capped at the last entry of
		// m_goldPerDay. For example, night index 2 with [100, 50, 50, 50] gives 200. An empty list
		// gives index -1, a total of 0, and ratios left at 0.
		int lastGoldIndex = Mathf.Min (m_currentNightArrayIndex, Level.Get().m_goldPerDay.Count - 1);
		int goldTotal = 0;
		for (int i = 0; i <= lastGoldIndex; i++)
		{
			goldTotal += Level.Get().m_goldPerDay[i];
		}
		
		float strPerGold = 0.0f;
		float strPerSPerGold = 0.0f;
		if (goldTotal > 0)
		{
			strPerGold = (float)strengthTotal/(float)goldTotal;
			// Divides the strength-per-second rate, not total strength, by the cumulative gold.
			strPerSPerGold = avgStrPerSec/goldTotal;
		}
		
		m_strPerGoldValueLabel.SetText(strPerGold);
		m_strPerSPerGoldValueLabel.SetText(strPerSPerGold);
		m_totalGoldValueLabel.SetText(goldTotal);
	}
	
	public void RedrawPanel()
	{
		RedrawStats ();
		
		// With no selection, the empty night gives waveCount 0, so the edit box shows 0 and no
		// wave panels are built.
		SpawnNight currentNight = new SpawnNight();
		int waveCount = 0;
		if (m_selectedSpawnPoint != -1)
		{
			currentNight = m_spawnNightArrays[m_selectedSpawnPoint][m_currentNightArrayIndex];
			waveCount = currentNight.m_waves.Count;
		}
		
		m_controlsEnabled = false;
		m_waveCountEdit.SetText(waveCount);
		m_controlsEnabled = true;
		
		// Wave panels are destroyed and rebuilt from scratch on every redraw, so no WaveConfig
		// outlives a single redraw.
		for (int i = m_waveConfigPanels.Count-1; i >= 0; i--) 
		{
			Destroy(m_waveConfigPanels[i].gameObject);
		}
		m_waveConfigPanels.Clear();
		
		for (int i = 0; i < waveCount; i++)
		{
			SpawnWave currentWave = currentNight.m_waves[i];
			if (currentWave == null) {
				currentWave = new SpawnWave();	// Shouldn't happen, but need a sanity check.
			}
			SwarmPattern swarmPattern = UnitSystem.Get().SwarmPatternFromId(currentWave.m_swarmPattern);
			GameObject configPanelObj = GameObject.Instantiate(m_waveConfigPrefab.gameObject);
			WaveConfig waveConfig = configPanelObj.GetComponent<WaveConfig>();
			// Passing false keeps the prefab's local layout under the content panel instead of
			// preserving its world position.
			waveConfig.transform.SetParent(m_waveConfigContentPanel, false);
			waveConfig.SetupPanel(i, currentWave.m_count, FixedPoint.GameLoopsToTime(currentWave.m_spawnDelayLoops), 
				FixedPoint.GameLoopsToTime(currentWave.m_waveDelayLoops), swarmPattern, this);
			m_waveConfigPanels.Add(waveConfig);
		}
	}
	
	/// <summary>
	/// Writes the whole copy, every spawn point and night, to C_SPAWN_DATA_DIR plus the level's
	/// spawn data file name and C_SPAWN_DATA_EXT, creating the directory if it is missing. The
	/// nesting is SpawnPoints, then SpawnPoint(name, index), then SpawnNight(index), then
	/// SpawnWave(count, spawnDelay, waveDelay, swarmPattern).
	/// </summary>
	public void DumpDataToXMLFile()
	{
		if (!GameSystem.Get().m_levelLoaded) {
			return;
		}
		
		string spawnDataDir = GameConstants.C_SPAWN_DATA_DIR;
		string fileName = Level.Get ().m_spawnDataFile.name + GameConstants.C_SPAWN_DATA_EXT;
		
		DirectoryInfo info = new DirectoryInfo(spawnDataDir);
		if (!info.Exists) 
		{
			System.IO.Directory.CreateDirectory(spawnDataDir);
		}
		
		XmlDocument doc = new XmlDocument();
		XmlNode declaration = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
		doc.AppendChild(declaration);
		
		XmlNode rootNode = doc.CreateElement("SpawnPoints");
		doc.AppendChild(rootNode);
		
		for (int spawnIndex = 0; spawnIndex < m_spawnNightArrays.Count; spawnIndex++)
		{
			XmlNode spawnNode = doc.CreateElement("SpawnPoint");
			
			XmlAttribute spawnNameAttr = doc.CreateAttribute("name");
			spawnNameAttr.Value = m_spawnPointNames[spawnIndex];
			spawnNode.Attributes.Append(spawnNameAttr);

			XmlAttribute spawnIndexAttr = doc.CreateAttribute("index");
			spawnIndexAttr.Value = spawnIndex.ToString ();
			spawnNode.Attributes.Append(spawnIndexAttr);
			
			List<SpawnNight> spawnNights = m_spawnNightArrays[spawnIndex];
			for (int nightIndex = 0; nightIndex < spawnNights.Count; nightIndex++)
			{
				SpawnNight nightSpawn = spawnNights[nightIndex];
				XmlNode nightNode = doc.CreateElement("SpawnNight");
				
				XmlAttribute nightAttr = doc.CreateAttribute("index");
				nightAttr.Value = nightIndex.ToString();
				nightNode.Attributes.Append(nightAttr);
				
				List<SpawnWave> waves = nightSpawn.m_waves;
				for (int waveIndex = 0; waveIndex < waves.Count; waveIndex++)
				{
					SpawnWave waveSpawn = waves[waveIndex];
					XmlNode waveNode = doc.CreateElement("SpawnWave");
					
					XmlAttribute countAttr = doc.CreateAttribute("count");
					countAttr.Value = waveSpawn.m_count.ToString();
					waveNode.Attributes.Append(countAttr);

					XmlAttribute spawnDelayAttr = doc.CreateAttribute("spawnDelay");
					// Delays are written in seconds using the invariant culture, so the decimal
					// separator is always a period whatever the player's locale.
					spawnDelayAttr.Value = FixedPoint.GameLoopsToTime(waveSpawn.m_spawnDelayLoops).ToString(System.Globalization.CultureInfo.InvariantCulture);
					waveNode.Attributes.Append(spawnDelayAttr);
					
					XmlAttribute waveDelayAttr = doc.CreateAttribute("waveDelay");
					waveDelayAttr.Value = FixedPoint.GameLoopsToTime(waveSpawn.m_waveDelayLoops).ToString(System.Globalization.CultureInfo.InvariantCulture);
					waveNode.Attributes.Append(waveDelayAttr);
					
					XmlAttribute swarmPatternAttr = doc.CreateAttribute("swarmPattern");
					swarmPatternAttr.Value = waveSpawn.m_swarmPattern;
					waveNode.Attributes.Append(swarmPatternAttr);
					
					nightNode.AppendChild(waveNode);
				}
				
				spawnNode.AppendChild(nightNode);
			}
			
			rootNode.AppendChild(spawnNode);
		}
		
		doc.Save(spawnDataDir + fileName);
	}
}
