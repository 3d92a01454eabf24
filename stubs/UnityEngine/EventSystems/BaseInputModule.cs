// Stand-in for the Unity engine: base of the modules that feed input to the EventSystem.
namespace UnityEngine.EventSystems
{
	public abstract class BaseInputModule : UIBehaviour
	{
		public EventSystem eventSystem
		{
			get { return GetComponent<EventSystem>(); }
		}

		public virtual void ActivateModule()
		{
		}

		public virtual void DeactivateModule()
		{
		}
	}
}
