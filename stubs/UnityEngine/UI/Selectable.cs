// Stand-in for the Unity engine's UnityEngine.UI.Selectable: the base of controls that can be pressed and selected.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour, IPointerDownHandler
	{
		[SerializeField] private bool m_Interactable = true;
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

		/// <summary>Interactable itself and under no CanvasGroup that forbids it.</summary>
		public virtual bool IsInteractable() { return m_Interactable && CanvasGroup.AllGroups(gameObject, g => g.interactable); }

		public virtual void Select()
		{
			EventSystem es = EventSystem.current;
			if (es == null || es.alreadySelecting) return;
			es.SetSelectedGameObject(gameObject);
		}

		/// <summary>A press selects the control.</summary>
		public virtual void OnPointerDown(PointerEventData eventData) { if (IsInteractable()) Select(); }
	}
}
