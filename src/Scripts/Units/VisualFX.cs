using UnityEngine;

//A visual effect (impact, hit, poof...) made by VFXManager from a prefab. It lasts m_duration seconds of game time, then VFXManager ends it.
public class VisualFX : MonoBehaviour
{
	public float m_duration = 1.0f; //seconds of game time the effect lasts

	public int m_endGameLoop { get; private set; }

	public void Begin()
	{
		m_endGameLoop = GameSystem.Get().m_gameLoop + ((FixedPoint)m_duration).ToGameLoops();
	}

	public bool IsFinished()
	{
		return GameSystem.Get().m_gameLoop >= m_endGameLoop;
	}
}
