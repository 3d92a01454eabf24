/*
 * Data-only unit holding a worker's index, assigned structure, job and sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorkerUnit : Unit
{
	public int m_workerIndex;
	public StructureUnit m_structureAssignment;
	public WorkerJob m_job;
	public AudioData m_abilitySound;
}
