// Stand-in for the Unity engine's UnityEngine.UI.ToggleGroup: at most one of its toggles is on.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ToggleGroup : UIBehaviour
	{
		[SerializeField] private bool m_AllowSwitchOff;
		private List<Toggle> m_Toggles = new List<Toggle>();

		public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

		internal override void OnCloned() { base.OnCloned(); m_Toggles = new List<Toggle>(); }
		internal void RegisterToggle(Toggle t) { if (!m_Toggles.Contains(t)) m_Toggles.Add(t); }
		internal void UnregisterToggle(Toggle t) { m_Toggles.Remove(t); }

		/// <summary>Turns every other toggle of the group off.</summary>
		internal void NotifyToggleOn(Toggle on, bool sendCallback = true)
		{
			// A toggle that is not registered is accepted here, while Unity throws an
			// ArgumentException for a toggle outside the group.
			foreach (Toggle t in m_Toggles.ToArray())
				if (t != on && t != null && t.isOn) ForceOff(t, sendCallback);
		}
		internal bool AnyOtherOn(Toggle t) { return m_Toggles.Exists(o => o != t && o != null && o.isOn); }

		private void ForceOff(Toggle t, bool sendCallback)
		{
			bool allow = m_AllowSwitchOff;
			m_AllowSwitchOff = true;
			try { t.Set(false, sendCallback); } finally { m_AllowSwitchOff = allow; }
		}

		public bool AnyTogglesOn() { return m_Toggles.Exists(t => t != null && t.isOn); }
		public IEnumerable<Toggle> ActiveToggles() { return m_Toggles.FindAll(t => t != null && t.isOn); }
		public void SetAllTogglesOff()
		{
			foreach (Toggle t in m_Toggles.ToArray()) if (t != null && t.isOn) ForceOff(t, true);
		}
	}
}
