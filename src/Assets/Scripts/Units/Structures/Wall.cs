/// <summary>
/// A structure that plays its start animation once Unity calls Start.
/// </summary>
public class Wall : StructureUnit
{
	private void Start()
    {
		AnimationSystem.TriggerAnim(m_animator, AnimTriggers.start);
	}
}
