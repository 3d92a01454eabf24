// saved as int in SavedUnitDataProto.m_breakableState
public enum BreakableStates
{
	/// <summary>
	/// Stored as int by position (idle 0, workerAssigned 1, done 2). Reordering changes what stored
	/// values read back as.
	/// </summary>
	idle,
	workerAssigned,
	done
}
