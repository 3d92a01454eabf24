// Stand-in for the Unity engine: the mouse and keyboard input module; the host delivers clicks itself.
namespace UnityEngine.EventSystems
{
	public class StandaloneInputModule : BaseInputModule
	{
		public override void DeactivateModule()
		{
			base.DeactivateModule();
			EventSystem system = eventSystem;
			if (system != null)
			{
				system.SetSelectedGameObject(null);
			}
		}
	}
}
