using UnityEngine;

//An object whose position is simulated in fixed point, the same on every machine.
//The simulation moves it with SetPosition once per game loop; the position of the last game loop is kept
//so that the Unity transform can be interpolated between the two (see UnitSystem.PushUnitPositionToTransformWithInterpolation).
public class SyncPosition : MonoBehaviour
{
	protected FVector2 m_syncPosition = new FVector2();
	protected FVector2 m_lastSyncPosition = new FVector2();

	public void SetPosition(FVector2 position)
	{
		m_syncPosition = position.Copy();
	}

	public FVector2 GetPosition()
	{
		return m_syncPosition;
	}

	public FVector2 GetPositionCopy()
	{
		return m_syncPosition.Copy();
	}

	public void UpdateLastPosition()
	{
		m_lastSyncPosition = m_syncPosition;
	}

	public FVector2 GetLastPosition()
	{
		return m_lastSyncPosition;
	}
}
