// Stand-in for the Unity engine's UnityEngine.UI.Toggle: an on/off switch, alone or in a ToggleGroup; a click flips it
// and every change runs onValueChanged's listeners.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] private bool m_IsOn;
		[SerializeField] private ToggleGroup m_Group;
		[SerializeField] private ToggleEvent m_OnValueChanged = new ToggleEvent();

		public ToggleEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public bool isOn { get { return m_IsOn; } set { Set(value, true); } }

		public ToggleGroup group
		{
			get { return m_Group; }
			set
			{
				if (m_Group != null) m_Group.UnregisterToggle(this);
				m_Group = value;
				if (m_Group != null && IsActive())
				{
					m_Group.RegisterToggle(this);
					if (m_IsOn) m_Group.NotifyToggleOn(this);
				}
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (m_Group != null) { m_Group.RegisterToggle(this); if (m_IsOn) m_Group.NotifyToggleOn(this); }
		}
		protected override void OnDisable()
		{
			if (m_Group != null) m_Group.UnregisterToggle(this);
			base.OnDisable();
		}

		/// <summary>In an active group that allows no switch-off, the last toggle that is on stays on.</summary>
		internal void Set(bool value, bool sendCallback)
		{
			if (m_IsOn == value) return;
			bool inGroup = m_Group != null && m_Group.isActiveAndEnabled && IsActive();
			if (!value && inGroup && !m_Group.allowSwitchOff && !m_Group.AnyOtherOn(this)) return;
			m_IsOn = value;
			if (m_IsOn && inGroup) m_Group.NotifyToggleOn(this, sendCallback);
			if (sendCallback) m_OnValueChanged.Invoke(m_IsOn);
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
			isOn = !isOn;
		}
	}
}
