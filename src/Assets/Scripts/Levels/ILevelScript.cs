//Custom behaviour of one level (tutorial steps etc.): a component on the Level prefab, set in Level.m_optionalLevelSpecificScript.
//Level calls it from its own Initialize, Think, FrameUpdate, TransitionToDay and Cleanup.
public interface ILevelScript
{
	void Initialize();
	void Think();
	void FrameUpdate();
	void TransitionToDay();
	void Cleanup();
	/// <summary>
	/// Level01 ignores every message, so any msg value is harmless there.
	/// </summary>
	void SpecialMessage(string msg, System.Object obj);
}
