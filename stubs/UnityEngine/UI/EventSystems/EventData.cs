// Stand-in for the Unity engine's event data: BaseEventData, PointerEventData and RaycastResult.
namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		internal readonly EventSystem eventSystem;
		public BaseEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }
	}

	/// <summary>One pointer (a finger or the mouse): where it is, how it moved and what it is over; whoever sends
	/// pointer events fills it in, as an input module would.</summary>
	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { pointerId = -1; }

		public int pointerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public InputButton button { get; set; }
		public bool eligibleForClick { get; set; }
		public GameObject pointerEnter { get; set; }
	}

	/// <summary>A hit of one raycaster: the object, its order and where it was hit.</summary>
	public struct RaycastResult
	{
		public GameObject gameObject;
		public BaseRaycaster module;
		public float distance;
		public float index;
		public int depth;
		public int sortingLayer;
		public int sortingOrder;
		public Vector2 screenPosition;
	}
}
