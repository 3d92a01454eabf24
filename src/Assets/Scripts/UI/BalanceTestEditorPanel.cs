/*
 * Manages saved balance-test game states stored as files in the balance test directory, and runs
 * them as sped-up nights to measure how much damage towers deal for their cost. Selecting a test
 * in the list sets m_selectedTest. Most buttons do nothing until one is selected, and the slider
 * supplies the night used by the single-night run and by ability programming. RunTests and
 * RunSpecificTest load the BalanceTest level, load each night's state and wait until day returns.
 * They then sum counters from the active structures into BalanceTestData and hand the collected
 * rows to OutputTestResults. Copy-abils mode turns the next list click into a source whose
 * recorded ability casts are merged into the selected test.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using ProtoClasses;

public class BalanceTestEditorPanel : UIControl
{
	/// <summary>
	/// Time scale used while a test night plays; it is put back to 1 once day returns.
	/// </summary>
	const float C_TEST_SPEED = 2f;
	/// <summary>
	/// Real-time seconds waited after each level or state load before the coroutine touches the
	/// loaded units.
	/// </summary>
	const float C_LOAD_DELAY = 0.5f;

	public UIList m_testList;
	public UILabel m_testNameLabel;
	public UIEditBox m_newTestNameEditBox;
	public UIEditBox m_testCountEditBox;
	public UISlider m_nightIndexSlider;
	public UILabel m_nightIndicatorLabel;
	public UILabel m_copyAbilsPromptLabel;

	/// <summary>
	/// While true, the next TestSelected call copies abilities from the clicked test into the
	/// selected one instead of changing the selection.
	/// </summary>
	bool m_copyAbilsMode = false;
	string m_selectedTest = string.Empty;
	/// <summary>
	/// One-based night number; night 1 reads spawn night index 0 in RunSpecificTest.
	/// </summary>
	int m_selectedNightIndex = 1;

	/// <summary>
	/// Output column headers, one per night run, each taken from wave 0 of spawn point 0 for that
	/// night.
	/// </summary>
	List<string> m_creepNames = new List<string>();
	/// <summary>
	/// One entry per test run; each of its lists gets one value per night, so the values line up
	/// with m_creepNames.
	/// </summary>
	List<BalanceTestData> m_balanceTestData = new List<BalanceTestData>();
	/// <summary>
	/// The index into this array is the switch case in OutputTestResults that picks which
	/// BalanceTestData list is written, so the two orders must match.
	/// </summary>
	static string[] m_outputVariableNames = {
		"Normal Damage",
		"Ability Damage",
		"Total Damage",
		"Normal Damage Per Gold",
		"Ability Damage Per Gold",
		"Total Damage Per Worker Spent",
		"Ability Damage Per Cast",
		"Total Damage Per Gold",
		"Normal Hits",
		"Ability Hits",
		"Total Hits",
		"Average Targets Hit Per Volley"
	};

	public override void OnControlShow()
	{
		PopulateTestList();
	}

	/// <summary>
	/// Returns bare file names, not paths, of the files directly inside the test directory, or an
	/// empty list if the directory does not exist; these names are passed back to ProtoIO as file
	/// names.
	/// </summary>
	public List<string> GetTestList()
	{
		List<string> result = new List<string>();
		DirectoryInfo dir = new DirectoryInfo(GameConstants.C_BALANCE_TEST_DIR);
		if(dir.Exists)
		{
			FileInfo[] info = dir.GetFiles("*",SearchOption.TopDirectoryOnly);
			foreach(FileInfo f in info)
			{
				result.Add(f.Name);
			}
		}
		return result;

	}

	public void PopulateTestList()
	{
		m_testList.PopulateList(GetTestList());
	}

	public SaveGameProto CreateSave()
	{
		// The result holds just the current level ID and a single snapshot of the live game.
		SaveGameProto result = new SaveGameProto();
		result.m_levelName = GameSystem.Get().m_activeLevelID;
		result.m_gameStates.Add(GameSystem.Get().CreateGameState());
		return result;
	}

	public void TestSelected(string testName)
	{
		// In copy mode the clicked test is the source and the current selection is the
		// destination; the selection itself is not changed.
		if(m_copyAbilsMode)
		{
			SaveGameProto source = ProtoIO.LoadObjectFromFile<SaveGameProto>(GameConstants.C_BALANCE_TEST_DIR,testName);
			SaveGameProto destination = ProtoIO.LoadObjectFromFile<SaveGameProto>(GameConstants.C_BALANCE_TEST_DIR,m_selectedTest);
			CopyAbils(source,destination,m_selectedTest);

			// The mode is one-shot and ends after a single copy.
			m_copyAbilsMode = false;
			m_copyAbilsPromptLabel.SetVisible(false);
		}
		else
		{
			m_selectedTest = testName;
			m_testNameLabel.SetText(testName);
			// The slider runs from night 1 to the level's day count and is reset to night 1 on
			// every selection.
			m_nightIndexSlider.SetMaxValue(Level.Get().m_dayCount);
			m_nightIndexSlider.SetCurrentValue(1);
			NightIndexSliderValueChanged();
		}
	}

	public void ClearMapButtonClicked()
	{
		UnitSystem.Get().ResetSystem();
	}

	public void LoadTestButtonClicked()
	{
		if(m_selectedTest == string.Empty)
		{
			return;
		}

		SaveGameProto save = ProtoIO.LoadObjectFromFile<SaveGameProto>(GameConstants.C_BALANCE_TEST_DIR,m_selectedTest);
		// Loads state index 0, the first snapshot stored in the file.
		GameSystem.Get().LoadState(save,0,false);
	}

	public void SaveSelectedTestButtonClicked()
	{
		if(m_selectedTest == string.Empty)
		{
			return;
		}

		// Overwrites the whole file with a one-state save, so any per-night states it held are
		// replaced.
		SaveGameProto save = CreateSave();
		ProtoIO.SaveObjectToFile(save,GameConstants.C_BALANCE_TEST_DIR,m_selectedTest);
	}

	public void SaveTestAsNewButtonClicked()
	{
		string newName = m_newTestNameEditBox.GetText();
		if(newName == string.Empty)
		{
			return;
		}

		SaveGameProto save = CreateSave();
		ProtoIO.SaveObjectToFile(save,GameConstants.C_BALANCE_TEST_DIR,newName);
		// The list is repopulated before selecting, so the new file is already present when it
		// becomes the current test.
		PopulateTestList();
		TestSelected(newName);
	}

	public void DeleteTestButtonClicked()
	{
		if(m_selectedTest == string.Empty)
		{
			return;
		}

		// The path is built by plain concatenation, so the directory constant must end with a path
		// separator.
		File.Delete(GameConstants.C_BALANCE_TEST_DIR+m_selectedTest);
		PopulateTestList();
		// An empty name clears the selection; NightIndexSliderValueChanged then returns early, so
		// the night label is not refreshed.
		TestSelected(string.Empty);
	}

	public void RunTestsButtonClicked()
	{
		StartCoroutine(RunTests());
	}

	public void RunSelectedButtonClicked()
	{
		if(m_selectedTest == string.Empty)
		{
			return;
		}

		StartCoroutine(RunSpecificTest(m_selectedTest,m_selectedNightIndex));
	}

	public void NightIndexSliderValueChanged()
	{
		if(m_selectedTest == string.Empty)
		{
			return;
		}

		m_selectedNightIndex = m_nightIndexSlider.GetCurrentValue();
		string nightText = "Night " + m_selectedNightIndex;

		// The file is reloaded from disk on every slider change. The suffix appears when no night
		// state (isDay false) exists for this night or that state recorded no casts; for example,
		// night 3 with no stored night-3 state shows "Night 3 (no abil data)".
		SaveGameProto save = ProtoIO.LoadObjectFromFile<SaveGameProto>(GameConstants.C_BALANCE_TEST_DIR,m_selectedTest);
		int index = Util.StateIndexForSpecificState(save,m_selectedNightIndex,false);
		if(index == -1 || save.m_gameStates[index].m_abilitiesCast.Count == 0)
		{
			nightText += " (no abil data)";
		}
		m_nightIndicatorLabel.SetText(nightText);
	}

	public void ProgramAbilsButtonClicked()
	{
		if(m_selectedTest == string.Empty)
		{
			return;
		}

		StartCoroutine(ProgramAbils());
	}

	public void CopyAbilsButtonClicked()
	{
		if(m_selectedTest == string.Empty)
		{
			return;
		}

		m_copyAbilsMode = true;
		m_copyAbilsPromptLabel.SetVisible(true);
	}

	public IEnumerator ProgramAbils()
	{
		GameSystem gameSys = GameSystem.Get();

		// Moving the panel 2000 units up takes it off screen while the night plays; it is moved
		// back at the end.
		SetAnchoredPosition(new Vector2(0f,2000f));

		SaveGameProto save = ProtoIO.LoadObjectFromFile<SaveGameProto>(GameConstants.C_BALANCE_TEST_DIR,m_selectedTest);
		int stateIdx = Util.StateIndexForSpecificState(save,m_selectedNightIndex,false);
		// Uses the stored state for this night when one exists; otherwise it loads the save and
		// sets the day to the selected night.
		if(stateIdx > -1)
		{
			gameSys.LoadState(save,stateIdx,false);
		}
		else
		{
			gameSys.LoadStateAndSetDay(save,false,0,m_selectedNightIndex,false,false,true,false);
		}

		yield return new WaitForSecondsRealtime(C_LOAD_DELAY);

		if(stateIdx > -1)
		{
			// The stored night state is removed only after it has been loaded, so the save given
			// to GameSystem no longer contains it.
			save.m_gameStates.RemoveAt(stateIdx);
		}

		gameSys.SetSaveGame(save);

		gameSys.SaveState();

		// Polls every 1/16 of a real second until the game reports day, which marks the end of the
		// night.
		while(!GameSystem.Get().m_isDay)
		{
			yield return new WaitForSecondsRealtime(0.0625f);
		}

		// The same save object passed to SetSaveGame is written back, so anything added to it
		// during the night is persisted under the selected test's name.
		ProtoIO.SaveObjectToFile(save,GameConstants.C_BALANCE_TEST_DIR,m_selectedTest);

		SetAnchoredPosition(new Vector2(0f,0f));
	}

	public IEnumerator RunSpecificTest(string test, int night)
	{
		GameSystem gameSys = GameSystem.Get();

		// The flag stays set for the whole run and is cleared only after the results are written.
		gameSys.m_runningBalanceTest = true;

		SetAnchoredPosition(new Vector2(0f,2000f));

		gameSys.LoadLevel("BalanceTest",false,true,false,false);
		yield return new WaitForSecondsRealtime(C_LOAD_DELAY);

		m_creepNames.Clear();
		// The night number is 1-based, so spawn night night-1 supplies the single output column.
		m_creepNames.Add(Level.Get().m_spawnPoints[0].m_spawnNights[night-1].m_waves[0].m_swarmPattern);
		// Earlier results are discarded, so output file 1 holds only this run.
		m_balanceTestData = new List<BalanceTestData>();

		BalanceTestData testData = new BalanceTestData();
		testData.m_testName = test;

		SaveGameProto save = ProtoIO.LoadObjectFromFile<SaveGameProto>(GameConstants.C_BALANCE_TEST_DIR,test);
		int stateIdx = Util.StateIndexForSpecificState(save,night,false);
		if(stateIdx > -1)
		{
			gameSys.LoadState(save,stateIdx,true);
		}
		else
		{
			gameSys.LoadStateAndSetDay(save,true,0,night,false,false,true,false);
		}

		yield return new WaitForSecondsRealtime(C_LOAD_DELAY);

		//remove any cake units that were persisted from the previous night.
		List<CakeChunkUnit> cUnits = UnitSystem.Get().m_activeCakeChunks;
		for(int u=0;u<cUnits.Count;u++)
		{
			cUnits[u].Remove(false);
		}

		Time.timeScale = C_TEST_SPEED;
		while(!gameSys.m_isDay)
		{
			yield return new WaitForSecondsRealtime(0.0625f);
		}
		Time.timeScale = 1f;

		// Every accumulator starts at zero for the night being measured.
		int normalDamage=0, abilDamage=0, totalDamage=0;
		int normalDamagePerGold=0, abilDamagePerGold=0;
		float abilDamagePerCDPerGold=0;
		int abilDamagePerCast = 0;
		int totalDamagePerGold=0;
		int totalDamagePerWorkerSpent=0;
		int normalHits=0, abilHits=0, totalTargetsHit=0;
		float numVolleys=0;
		float averageTargetsPerVolley=0;

		List<StructureUnit> activeStructures = UnitSystem.Get().m_activeStructureUnits;
		foreach(StructureUnit s in activeStructures)
		{
			// Only structures that dealt damage and cost gold are counted, which also keeps gold
			// above zero for the divisions below.
			if(s.m_damageDealt > 0 && s.m_buildCost.gold > 0)
			{
				int gold = s.m_buildCost.gold;
				int workers = s.m_buildCost.workers;

				//take foundation costs into account
				if(s.m_placementMode == PlacementMode.onTowerMount)
				{
					// Example: a tower-mounted tower costing 100 gold, a wall costing 20 and one
					// upgrade costing 50 gives gold = 170.
					gold += UnitSystem.Get().m_wallUnit.m_buildCost.gold;
					workers += UnitSystem.Get().m_wallUnit.m_buildCost.workers;
				}

				for(int u=0;u<s.m_upgrades.Count;u++)
				{
					gold += s.m_upgrades[u].m_cost.gold;
					workers += s.m_upgrades[u].m_cost.workers;
				}

				normalDamage += s.m_damageDealt - s.m_abilDamageDealt;
				totalDamage += s.m_damageDealt;
				// Each ratio is an integer division per structure before summing, so 500 damage
				// over 170 gold adds 2.
				normalDamagePerGold += (s.m_damageDealt-s.m_abilDamageDealt)/gold;
				totalDamagePerGold += (s.m_damageDealt)/gold;
				// A structure with no worker cost adds 0 instead of dividing by zero.
				totalDamagePerWorkerSpent += workers > 0 ? (s.m_damageDealt)/workers : 0;

				normalHits += s.m_totalTargetsHit - s.m_abilTargetsHit;
				totalTargetsHit += s.m_totalTargetsHit;
				numVolleys += s.m_timesFired;

				// Ability totals come only from structures that have an ability.
				if(s.m_abil != null)
				{
					abilDamage += s.m_abilDamageDealt;
					abilDamagePerGold += s.m_abilDamageDealt/gold;
					abilDamagePerCDPerGold += s.m_abilDamageDealt/(float)((FixedPoint)gold*((FixedPoint)s.m_abil.GetCurrentCooldownLoops()*GameConstants.C_FIXED_TIME_STEP+s.m_abil.m_activationDuration));

					if(s.m_abil.m_useCount > 0)
					{
						// Per-cast damage is added only when the ability was used at least once.
						abilDamagePerCast += s.m_abilDamageDealt/s.m_abil.m_useCount;
					}

					abilHits += s.m_abilTargetsHit;
				}
			}

			// This runs for every active structure after its counters are read, including
			// structures skipped by the filter above.
			s.ResetDebugData();
		}

		if(numVolleys > 0)
		{
			// With no volleys fired the average stays 0.
			averageTargetsPerVolley = totalTargetsHit/numVolleys;
		}

		testData.m_normalDamage.Add(normalDamage);
		testData.m_abilDamage.Add(abilDamage);
		testData.m_totalDamage.Add(totalDamage);
		testData.m_normalDamagePerGold.Add(normalDamagePerGold);
		testData.m_abilDamagePerGold.Add(abilDamagePerGold);
		testData.m_abilDamagePerCast.Add(abilDamagePerCast);
		testData.m_totalDamagePerGold.Add(totalDamagePerGold);
		testData.m_totalDamagePerWorkerSpent.Add(totalDamagePerWorkerSpent);
		testData.m_normalHits.Add(normalHits);
		testData.m_abilHits.Add(abilHits);
		testData.m_totalHits.Add(Mathf.FloorToInt(totalTargetsHit));
		testData.m_averageTargetsHitPerVolley.Add(averageTargetsPerVolley);

		m_balanceTestData.Add(testData);

		// Always writes file number 1, replacing any earlier file 1.
		OutputTestResults(1);

		SetAnchoredPosition(new Vector2(0f,0f));
		Time.timeScale = 1f;

		gameSys.m_runningBalanceTest = false;
	}

	public IEnumerator RunTests()
	{
		GameSystem gameSys = GameSystem.Get();

		gameSys.m_runningBalanceTest = true;

		// Values below 1 are raised to 1, so at least one pass runs.
		int testCount = Mathf.Max(1,Util.IntParseFast(m_testCountEditBox.GetText()));

		SetAnchoredPosition(new Vector2(0f,2000f));

		gameSys.LoadLevel("BalanceTest",false,true,false,false);
		yield return new WaitForSecondsRealtime(C_LOAD_DELAY);

		m_creepNames.Clear();
		// One header column per night of the level.
		for(int n=0;n<Level.Get().m_dayCount;n++)
		{
			m_creepNames.Add(Level.Get().m_spawnPoints[0].m_spawnNights[n].m_waves[0].m_swarmPattern);
		}

		for(int itTestNum = 1; itTestNum <= testCount; itTestNum++)
		{
			// Fresh results each pass, so each output file holds only that pass's rows.
			m_balanceTestData = new List<BalanceTestData>();

			// The file list is reread on each pass, so files added between passes are included.
			List<string> testList = GetTestList();
			foreach(string test in testList)
			{
				BalanceTestData testData = new BalanceTestData();
				testData.m_testName = test;

				SaveGameProto save = ProtoIO.LoadObjectFromFile<SaveGameProto>(GameConstants.C_BALANCE_TEST_DIR,test);
				// Each night appends one value to every list, keeping the lists aligned with the
				// m_creepNames columns.
				for(int itDay = 1; itDay <= Level.Get().m_dayCount; itDay++)
				{
					//load the test save state
					//need to both load from the save AND set the day. if we just load the state from the save with the save.m_isDay value slow, 
					//      we'll get in a cycle of day/night transitions if the state's isday doesn't match save.m_isday
					int stateIdx = Util.StateIndexForSpecificState(save,itDay,false);
					if(stateIdx > -1)
					{
						gameSys.LoadState(save,stateIdx,true);
					}
					else
					{
						gameSys.LoadStateAndSetDay(save,true,0,itDay,false,false,true,false);
					}

					yield return new WaitForSecondsRealtime(C_LOAD_DELAY);

					//remove any cake units that were persisted from the previous night.
					List<CakeChunkUnit> cUnits = UnitSystem.Get().m_activeCakeChunks;
					for(int u=0;u<cUnits.Count;u++)
					{
						cUnits[u].Remove(false);
					}

					Time.timeScale = C_TEST_SPEED;

					while(!gameSys.m_isDay)
					{
						yield return new WaitForSecondsRealtime(0.0625f);
					}

					Time.timeScale = 1f;

					//gather stats
					int normalDamage=0, abilDamage=0, totalDamage=0;
					int normalDamagePerGold=0, abilDamagePerGold=0;
					float abilDamagePerCDPerGold=0;
					int abilDamagePerCast = 0;
					int totalDamagePerGold=0;
					int totalDamagePerWorkerSpent=0;
					int normalHits=0, abilHits=0, totalTargetsHit=0;
					float numVolleys=0;
					float averageTargetsPerVolley=0;

					List<StructureUnit> activeStructures = UnitSystem.Get().m_activeStructureUnits;
					foreach(StructureUnit s in activeStructures)
					{
						// Same filter, cost totals and integer ratios as in RunSpecificTest.
						if(s.m_damageDealt > 0 && s.m_buildCost.gold > 0)
						{
							int gold = s.m_buildCost.gold;
							int workers = s.m_buildCost.workers;

							//take foundation costs into account
							if(s.m_placementMode == PlacementMode.onTowerMount)
							{
								gold += UnitSystem.Get().m_wallUnit.m_buildCost.gold;
								workers += UnitSystem.Get().m_wallUnit.m_buildCost.workers;
							}

							for(int u=0;u<s.m_upgrades.Count;u++)
							{
								gold += s.m_upgrades[u].m_cost.gold;
								workers += s.m_upgrades[u].m_cost.workers;
							}

							normalDamage += s.m_damageDealt - s.m_abilDamageDealt;
							totalDamage += s.m_damageDealt;
							normalDamagePerGold += (s.m_damageDealt-s.m_abilDamageDealt)/gold;
							totalDamagePerGold += (s.m_damageDealt)/gold;
							totalDamagePerWorkerSpent += workers > 0 ? (s.m_damageDealt)/workers : 0;

							normalHits += s.m_totalTargetsHit - s.m_abilTargetsHit;
							totalTargetsHit += s.m_totalTargetsHit;
							numVolleys += s.m_timesFired;

							if(s.m_abil != null)
							{
								abilDamage += s.m_abilDamageDealt;
								abilDamagePerGold += s.m_abilDamageDealt/gold;
								abilDamagePerCDPerGold += s.m_abilDamageDealt/(float)((FixedPoint)gold*((FixedPoint)s.m_abil.GetCurrentCooldownLoops()*GameConstants.C_FIXED_TIME_STEP+s.m_abil.m_activationDuration));

								if(s.m_abil.m_useCount > 0)
								{
									abilDamagePerCast += s.m_abilDamageDealt/s.m_abil.m_useCount;
								}

								abilHits += s.m_abilTargetsHit;
							}
						}


						// Called on every active structure once its counters have been read.
						s.ResetDebugData();
					}

					if(numVolleys > 0)
					{
						averageTargetsPerVolley = totalTargetsHit/numVolleys;
					}

					testData.m_normalDamage.Add(normalDamage);
					testData.m_abilDamage.Add(abilDamage);
					testData.m_totalDamage.Add(totalDamage);
					testData.m_normalDamagePerGold.Add(normalDamagePerGold);
					testData.m_abilDamagePerGold.Add(abilDamagePerGold);
					testData.m_abilDamagePerCast.Add(abilDamagePerCast);
					testData.m_totalDamagePerGold.Add(totalDamagePerGold);
					testData.m_totalDamagePerWorkerSpent.Add(totalDamagePerWorkerSpent);
					testData.m_normalHits.Add(normalHits);
					testData.m_abilHits.Add(abilHits);
					testData.m_totalHits.Add(Mathf.FloorToInt(totalTargetsHit));
					testData.m_averageTargetsHitPerVolley.Add(averageTargetsPerVolley);
				}

				// A test's row is added only after all of its nights have run.
				m_balanceTestData.Add(testData);
			}

			// Pass number itTestNum writes its own numbered file, for example file 2 for the
			// second pass.
			OutputTestResults(itTestNum);
		}

		SetAnchoredPosition(new Vector2(0f,0f));
		Time.timeScale = 1f;

		gameSys.m_runningBalanceTest = false;
	}

	void OutputTestResults(int testNum)
	{
		// For each variable in m_outputVariableNames this writes a title line, a header of "Test
		// Name" plus one column per creep name, and then one comma-separated row per test, such as
		// "testA,120,340". The file name is the output constant, then the number, then the
		// extension.
		StreamWriter writer = File.CreateText(GameConstants.C_BALANCE_TEST_OUTPUT_FILE + testNum.ToString()+GameConstants.C_BALANCE_TEST_OUTPUT_EXT);
		for(int o=0;o<m_outputVariableNames.Length;o++)
		{
			writer.WriteLine(m_outputVariableNames[o]);
			string columns = "Test Name";
			for(int n=0;n<m_creepNames.Count;n++)
			{
				columns += "," + m_creepNames[n];
			}
			writer.WriteLine(columns);	
		
			string line;
			for(int t=0;t<m_balanceTestData.Count;t++)
			{
				line = m_balanceTestData[t].m_testName;
				// The variable index o chooses which BalanceTestData list fills the row.
				switch(o)
				{
					case 0:
						for(int n=0;n<m_balanceTestData[t].m_normalDamage.Count;n++)
						{
							line += "," + m_balanceTestData[t].m_normalDamage[n].ToString();
						}
						break;

					case 1:
						for(int n=0;n<m_balanceTestData[t].m_abilDamage.Count;n++)
						{
							line += "," + m_balanceTestData[t].m_abilDamage[n].ToString();
						}
						break;

					case 2:
						for(int n=0;n<m_balanceTestData[t].m_totalDamage.Count;n++)
						{
							line += "," + m_balanceTestData[t].m_totalDamage[n].ToString();
						}
						break;

					case 3:
						for(int n=0;n<m_balanceTestData[t].m_normalDamagePerGold.Count;n++)
						{
							line += "," + Mathf.FloorToInt(m_balanceTestData[t].m_normalDamagePerGold[n]).ToString();
						}
						break;

					case 4:
						for(int n=0;n<m_balanceTestData[t].m_abilDamagePerGold.Count;n++)
						{
							line += "," + m_balanceTestData[t].m_abilDamagePerGold[n].ToString();
						}
						break;

					case 5:
						for(int n=0;n<m_balanceTestData[t].m_totalDamagePerWorkerSpent.Count;n++)
						{
							line += "," + Mathf.FloorToInt(m_balanceTestData[t].m_totalDamagePerWorkerSpent[n]).ToString();
						}
						break;

					case 6:
						for(int n=0;n<m_balanceTestData[t].m_abilDamagePerCast.Count;n++)
						{
							line += "," + m_balanceTestData[t].m_abilDamagePerCast[n].ToString();
						}
						break;

					case 7:
						for(int n=0;n<m_balanceTestData[t].m_totalDamagePerGold.Count;n++)
						{
							line += "," + Mathf.FloorToInt(m_balanceTestData[t].m_totalDamagePerGold[n]).ToString();
						}
						break;

					case 8:
						for(int n=0;n<m_balanceTestData[t].m_normalHits.Count;n++)
						{
							line += "," + m_balanceTestData[t].m_normalHits[n].ToString();
						}
						break;

					case 9:
						for(int n=0;n<m_balanceTestData[t].m_abilHits.Count;n++)
						{
							line += "," + m_balanceTestData[t].m_abilHits[n].ToString();
						}
						break;

					case 10:
						for(int n=0;n<m_balanceTestData[t].m_totalHits.Count;n++)
						{
							line += "," + m_balanceTestData[t].m_totalHits[n].ToString();
						}
						break;

					case 11:
						for(int n=0;n<m_balanceTestData[t].m_averageTargetsHitPerVolley.Count;n++)
						{
							line += "," + m_balanceTestData[t].m_averageTargetsHitPerVolley[n].ToString();
						}
						break;
				}

				writer.WriteLine(line);
			}
			// WriteLine adds its own line break after "\n", which leaves a blank gap between
			// sections.
			writer.WriteLine("\n");
		}
		writer.Close();
	}

	/// <summary>
	/// Merges the recorded ability casts of each source night state into the destination, then
	/// saves the destination under destinationTestName.
	/// </summary>
	void CopyAbils(SaveGameProto source, SaveGameProto destination, string destinationTestName)
	{
		//go through source states and find matching ones in destination, copying in abil lists where we find matches
		for(int itS=0;itS<source.m_gameStates.Count;itS++)
		{
			bool isDay = source.m_gameStates[itS].m_isDay;
			int day = source.m_gameStates[itS].m_currentDay;

			//skip day states
			if(isDay)
			{
				continue;
			}

			//skip states that don't have abils in the source save
			if(source.m_gameStates[itS].m_abilitiesCast.Count == 0)
			{
				continue;
			}

			// isDay is always false at this point, so only night states are searched for.
			int destStateIdx = Util.StateIndexForSpecificState(destination,day,isDay);

			//if we don't have a state in the destination that has this day and isDay value, just copy in this state
			if(destStateIdx == -1)
			{
				//if a day 1 state for the destination exists, copy that, otherwise print an error
				int dayOneStateIdx = Util.StateIndexForSpecificState(destination,1,true);

				if(dayOneStateIdx == -1)
				{
					print("ERROR No first day index found in destination save during abil copy.");
					// Returns without saving to disk.
					return;
				}

				// The new night state is cloned from the destination's day 1 state, then
				// relabelled with the source night's day and flag and given its casts.
				GameStateProto s = destination.m_gameStates[dayOneStateIdx].Copy();
				s.m_isDay = isDay;
				s.m_currentDay = day;
				s.m_abilitiesCast = source.m_gameStates[itS].m_abilitiesCast;

				destination.m_gameStates.Add(s);
			}
			else
			{
				destination.m_gameStates[destStateIdx].m_abilitiesCast = source.m_gameStates[itS].m_abilitiesCast;
			}
		}
		// Saved once, after every source state has been processed.
		ProtoIO.SaveObjectToFile(destination,GameConstants.C_BALANCE_TEST_DIR,destinationTestName);
	}
}
