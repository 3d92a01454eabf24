// Stand-in for the Unity engine: a pointer (mouse or touch) event at a screen position.
namespace UnityEngine.EventSystems
{
	public class PointerEventData : BaseEventData
	{
		public enum InputButton
		{
			Left = 0,
			Right = 1,
			Middle = 2
		}

		public Vector2 position { get; set; }
		public InputButton button { get; set; }

		public PointerEventData(EventSystem eventSystem)
			: base(eventSystem)
		{
		}
	}
}
