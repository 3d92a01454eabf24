using UnityEngine;

//Score of endless mode: from the start of the night's spawning until the cake is lost, the score grows every game loop
//by the score per second, which collected spice multiplies. Kept in fixed point so that a replay scores the same.
public class ScoreSystem : MonoBehaviour
{
	public int m_baseScorePerSecond = 10;
	public FixedPoint m_multiplierPerSpice = 0.25f; //added to the spice multiplier for each spice collected

	private static ScoreSystem m_instance;

	public int m_score { get; private set; }

	private bool m_tracking;
	private int m_scorePerSecond;
	private FixedPoint m_spiceMultiplier;
	private FixedPoint m_partialScore; //points earned this far that do not yet make a whole point

	public static ScoreSystem Get()
	{
		return m_instance;
	}

	void Awake()
	{
		m_instance = this;
		Reset();
	}

	public void Reset()
	{
		m_tracking = false;
		m_score = 0;
		m_spiceMultiplier = (FixedPoint)1;
		m_partialScore = (FixedPoint)0;
		UpdateScorePerSecond();
	}

	public void StartTracking()
	{
		m_tracking = true;
		UpdateScorePanel();
	}

	public void StopTracking()
	{
		m_tracking = false;
	}

	//called once per game loop
	public void Think()
	{
		if (!m_tracking)
		{
			return;
		}

		m_partialScore += (FixedPoint)m_scorePerSecond * FixedPoint.GameLoopsToTime(1);
		int wholePoints = m_partialScore.FloorToInt();
		m_score += wholePoints;
		m_partialScore -= (FixedPoint)wholePoints;

		UpdateScorePanel();
	}

	public void IncrementSpiceCollected()
	{
		m_spiceMultiplier += m_multiplierPerSpice;
		UpdateScorePerSecond();
		UpdateScorePanel();
	}

	private void UpdateScorePerSecond()
	{
		m_scorePerSecond = ((FixedPoint)m_baseScorePerSecond * m_spiceMultiplier).FloorToInt();
	}

	private void UpdateScorePanel()
	{
		UISystem.Get().m_scorePanel.UpdateScore(m_score, m_scorePerSecond, m_spiceMultiplier);
	}
}
