// saved as int in SavedUnitDataProto.m_workerJob, where 0 restores no worker (ability workers are not restored)
public enum WorkerJob
{
	ability,
	build,
	chop,
	harvest,
	upgrade
}
