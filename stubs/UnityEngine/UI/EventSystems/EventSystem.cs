// Stand-in for the Unity engine's UnityEngine.EventSystems.EventSystem: the current one, the selection, the
// pointers it has seen and the raycast over every active raycaster. No input is read: the host and the tests
// send pointer events through ExecuteEvents, as an input module would.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		private static readonly List<EventSystem> s_Systems = new List<EventSystem>();
		private Dictionary<int, PointerEventData> m_Pointers = new Dictionary<int, PointerEventData>();
		private GameObject m_Selected;
		private bool m_Selecting;

		public static EventSystem current
		{
			get { s_Systems.RemoveAll(s => !Object.IsAlive(s)); return s_Systems.Count > 0 ? s_Systems[0] : null; }
			set { if (value == null) return; s_Systems.Remove(value); s_Systems.Insert(0, value); }
		}

		internal override void OnCloned() { base.OnCloned(); m_Pointers = new Dictionary<int, PointerEventData>(); }

		protected override void OnEnable() { base.OnEnable(); if (!s_Systems.Contains(this)) s_Systems.Add(this); }
		protected override void OnDisable() { s_Systems.Remove(this); base.OnDisable(); }

		public GameObject currentSelectedGameObject { get { return m_Selected; } }
		public bool alreadySelecting { get { return m_Selecting; } }
		public void SetSelectedGameObject(GameObject selected)
		{
			if (m_Selecting) { Debug.LogError("Attempting to select " + selected + " while already selecting an object."); return; }
			m_Selecting = true;
			m_Selected = selected;
			m_Selecting = false;
		}

		internal void Remember(PointerEventData data) { m_Pointers[data.pointerId] = data; }

		public bool IsPointerOverGameObject() { return IsPointerOverGameObject(-1); }
		/// <summary>Whether the last event data sent for this pointer had it over a UI object.</summary>
		public bool IsPointerOverGameObject(int pointerId)
		{
			return m_Pointers.TryGetValue(pointerId, out PointerEventData d) && d.pointerEnter != null;
		}

		/// <summary>Every hit of every active raycaster, front first.</summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			foreach (BaseRaycaster r in BaseRaycaster.Active())
				r.Raycast(eventData, raycastResults);
			raycastResults.Sort(Compare);
		}

		private static int Compare(RaycastResult a, RaycastResult b)
		{
			if (a.module != b.module && a.module != null && b.module != null)
			{
				int c = b.module.sortOrderPriority.CompareTo(a.module.sortOrderPriority);
				if (c != 0) return c;
				c = b.module.renderOrderPriority.CompareTo(a.module.renderOrderPriority);
				if (c != 0) return c;
			}
			if (a.sortingLayer != b.sortingLayer) return b.sortingLayer.CompareTo(a.sortingLayer);
			if (a.sortingOrder != b.sortingOrder) return b.sortingOrder.CompareTo(a.sortingOrder);
			if (a.depth != b.depth) return b.depth.CompareTo(a.depth);
			if (a.distance != b.distance) return a.distance.CompareTo(b.distance);
			return a.index.CompareTo(b.index);
		}
	}
}
