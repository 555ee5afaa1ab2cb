// Stand-in for the Unity engine's UnityEngine.EventSystems.BaseRaycaster: the active raycasters the EventSystem asks.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	/// <summary>
	/// ToString gives only the name and camera, while Unity's also lists the sort and render order
	/// priorities.
	/// </summary>
	public abstract class BaseRaycaster : UIBehaviour
	{
		private static readonly List<BaseRaycaster> s_Raycasters = new List<BaseRaycaster>();
		internal static BaseRaycaster[] Active()
		{
			s_Raycasters.RemoveAll(r => !Object.IsAlive(r));
			return s_Raycasters.FindAll(r => r.IsActive()).ToArray();
		}

		public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
		public abstract Camera eventCamera { get; }
		public virtual int sortOrderPriority { get { return int.MinValue; } }
		public virtual int renderOrderPriority { get { return int.MinValue; } }

		protected override void OnEnable() { base.OnEnable(); if (!s_Raycasters.Contains(this)) s_Raycasters.Add(this); }
		protected override void OnDisable() { s_Raycasters.Remove(this); base.OnDisable(); }
		public override string ToString() { return "Name: " + name + ", eventCamera: " + eventCamera; }
	}
}
