using UnityEngine;

//counts rendered frames over real time, for the debug overlay; a level's night's frame times go to the data collection
public class FPSCounter
{
	const float c_updateInterval = 0.5f;

	int m_frameCount = 0;
	float m_intervalStartTime = -1f;
	float m_fps = 0f;

	public void FrameUpdate()
	{
		float now = Time.unscaledTime;

		GameSystem gameSys = GameSystem.Get();
		if (gameSys.m_levelLoaded && !gameSys.m_isDay)
		{
			DataCollection.UpdatePerfData(gameSys.m_currentDay, Time.unscaledDeltaTime);
		}

		if (m_intervalStartTime < 0f)
		{
			m_intervalStartTime = now;
			return;
		}

		m_frameCount++;

		float elapsed = now - m_intervalStartTime;
		if (elapsed >= c_updateInterval)
		{
			m_fps = m_frameCount / elapsed;
			m_frameCount = 0;
			m_intervalStartTime = now;
		}
	}

	public string FPS()
	{
		return Mathf.RoundToInt(m_fps).ToString();
	}
}
