/*
 * Rebuilds a grid of creep icons, one row per night, whenever the panel is shown or the language
 * changes while it is visible. RedrawPanel first destroys the objects of the last draw, which
 * m_rowObjects tracks. It takes the longest spawn-night list across the level's spawn points as
 * the night count. For each night it uses AddNightData to merge every spawn point's waves into
 * parallel lists of distinct creeps and summed counts. It then places a label and one preview per
 * creep, and finally sizes the container to the widest row.
 */
using System.Collections.Generic;
using UnityEngine;

//lists the creeps of every night of the level, one row per night, as the spawn preview panel does for the coming night
public class AllWavesPanel : UIControl
{
	public GameObject m_spawnWavePrefab;
	public UILabel m_nightLabelPrefab;
	public string m_nightStringLink;
	public UIControl m_wavesControl;

	/// <summary>
	/// Layout in UI units: rows step down from c_yOffset by c_rowHeight, and creep cells start
	/// after the label width, one every c_rectWidthPerCreep.
	/// </summary>
	public int c_xOffset = 50;
	public int c_yOffset = -40;
	public int c_nightLabelWidth = 120;
	public int c_rectWidthPerCreep = 136;
	public int c_rectWidthPadding = 60;
	public int c_rowHeight = 90;

	/// <summary>
	/// Every object RedrawPanel instantiates, so ClearRows can destroy them all before the next
	/// draw.
	/// </summary>
	List<GameObject> m_rowObjects = new List<GameObject>();

	public override void OnControlShow()
	{
		base.OnControlShow();

		RedrawPanel();
	}

	public override void LanguageChanged()
	{
		base.LanguageChanged();

		if (GetVisibleInHierarchy())
		{
			RedrawPanel();
		}
	}

	void ClearRows()
	{
		for (int i = 0; i < m_rowObjects.Count; i++)
		{
			Destroy(m_rowObjects[i]);
		}
		m_rowObjects.Clear();
	}

	void RedrawPanel()
	{
		ClearRows();

		GameSystem gameSystem = GameSystem.Get();
		Level level = Level.Get();
		// Rows are already cleared above, so with no loaded level the panel ends empty and keeps
		// its old size.
		if (gameSystem == null || !gameSystem.m_levelLoaded || level == null || level.m_spawnPoints == null)
		{
			return;
		}

		// Spawn points can list different numbers of nights; the longest decides the rows, and
		// shorter points are skipped for later nights. Lists of 3 and 5 nights give 5 rows.
		int nightCount = 0;
		for (int i = 0; i < level.m_spawnPoints.Count; i++)
		{
			nightCount = Mathf.Max(nightCount, level.m_spawnPoints[i].m_spawnNights.Count);
		}

		int widestRow = 0;
		for (int nightIndex = 0; nightIndex < nightCount; nightIndex++)
		{
			List<EnemyUnit> creeps = new List<EnemyUnit>();
			List<int> counts = new List<int>();

			for (int i = 0; i < level.m_spawnPoints.Count; i++)
			{
				SpawnPoint spawnPoint = level.m_spawnPoints[i];
				if (nightIndex < spawnPoint.m_spawnNights.Count)
				{
					AddNightData(spawnPoint.m_spawnNights[nightIndex], creeps, counts);
				}
			}

			// With the defaults, night index 2 sits at y = -40 - 2 * 90 = -220.
			float yCoord = c_yOffset - nightIndex * c_rowHeight;

			UILabel nightLabel = Instantiate(m_nightLabelPrefab.gameObject).GetComponent<UILabel>();
			nightLabel.transform.SetParent(m_wavesControl.transform, false);
			nightLabel.GetComponent<RectTransform>().anchoredPosition = new Vector2(c_xOffset, yCoord);
			// The night number shown is 1-based.
			nightLabel.SetText(GameStrings.String(m_nightStringLink) + (nightIndex + 1).ToString());
			m_rowObjects.Add(nightLabel.gameObject);

			for (int creepIndex = 0; creepIndex < creeps.Count; creepIndex++)
			{
				GameObject go = Instantiate(m_spawnWavePrefab);
				SpawnPreviewWave wave = go.GetComponent<SpawnPreviewWave>();
				float xCoord = c_xOffset + c_nightLabelWidth + creepIndex * c_rectWidthPerCreep;

				go.transform.SetParent(m_wavesControl.transform, false);
				go.GetComponent<RectTransform>().anchoredPosition = new Vector2(xCoord, yCoord);
				wave.SetCreep(creeps[creepIndex]);
				wave.SetImage(creeps[creepIndex].CreepIcon());
				wave.SetCount(counts[creepIndex]);
				wave.SetTooltip(GameStrings.String(creeps[creepIndex].m_displayName));
				m_rowObjects.Add(go);
			}

			widestRow = Mathf.Max(widestRow, creeps.Count);
		}

		// With the defaults, a widest row of 3 creeps over 4 nights gives 120 + 3 * 136 + 60 = 588
		// wide and 4 * 90 + 60 = 420 high.
		Vector2 newSize = new Vector2(c_nightLabelWidth + widestRow * c_rectWidthPerCreep + c_rectWidthPadding, nightCount * c_rowHeight + c_rectWidthPadding);
		m_wavesControl.m_rectTransform.sizeDelta = newSize;
	}

	/// <summary>
	/// Fills parallel lists: creeps holds distinct units matched by m_id, and counts[i] is the
	/// summed wave count for creeps[i]. A null night and any wave whose swarm pattern id resolves
	/// to null are skipped.
	/// </summary>
	void AddNightData(SpawnNight spawnNight, List<EnemyUnit> creeps, List<int> counts)
	{
		if (spawnNight == null)
		{
			return;
		}

		for (int spawnIndex = 0; spawnIndex < spawnNight.m_waves.Count; spawnIndex++)
		{
			SwarmPattern swarmPattern = UnitSystem.Get().SwarmPatternFromId(spawnNight.m_waves[spawnIndex].m_swarmPattern);
			if (swarmPattern == null)
			{
				continue;
			}

			for (int creepIndex = 0; creepIndex < swarmPattern.m_creeps.Count; creepIndex++)
			{
				EnemyUnit creep = swarmPattern.m_creeps[creepIndex];

				int listIndex = -1;
				for (int i = 0; i < creeps.Count; i++)
				{
					if (creeps[i].m_id == creep.m_id)
					{
						listIndex = i;
						break;
					}
				}

				if (listIndex < 0)
				{
					creeps.Add(creep);
					// A wave's whole count is credited to each creep of its pattern, so a pattern
					// with two creep types adds the same count to both.
					counts.Add(spawnNight.m_waves[spawnIndex].m_count);
				}
				else
				{
					counts[listIndex] += spawnNight.m_waves[spawnIndex].m_count;
				}
			}
		}
	}
}
