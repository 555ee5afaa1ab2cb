// Stand-in for the Unity engine's UnityEngine.UI.Dropdown: a list of options, the chosen one and the caption showing it.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Dropdown : Selectable
	{
		[Serializable]
		public class OptionData
		{
			public OptionData() { }
			public OptionData(string text) { this.text = text; }
			public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
			public string text { get; set; }
			public Sprite image { get; set; }
		}
		[Serializable] public class DropdownEvent : UnityEvent<int> { }

		[SerializeField] private Text m_CaptionText;
		[SerializeField] private List<OptionData> m_Options = new List<OptionData>();
		[SerializeField] private int m_Value;
		[SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

		public Text captionText { get { return m_CaptionText; } set { m_CaptionText = value; RefreshShownValue(); } }
		public List<OptionData> options { get { return m_Options; } set { m_Options = value; RefreshShownValue(); } }
		public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public int value
		{
			get { return m_Value; }
			set
			{
				// Unlike Unity in play mode, an empty list here still resets the value to 0 and
				// fires, and a request that clamps to the current value sends nothing.
				int v = m_Options == null || m_Options.Count == 0 ? 0 : Mathf.Clamp(value, 0, m_Options.Count - 1);
				if (v == m_Value) return;
				m_Value = v;
				RefreshShownValue();
				m_OnValueChanged.Invoke(m_Value);
			}
		}

		internal override void OnCloned() { base.OnCloned(); if (m_Options != null) m_Options = m_Options.ConvertAll(o => new OptionData(o.text, o.image)); }

		public void ClearOptions() { m_Options?.Clear(); m_Value = 0; RefreshShownValue(); }
		public void RefreshShownValue()
		{
			if (m_CaptionText == null) return;
			m_CaptionText.text = m_Options != null && m_Value < m_Options.Count ? m_Options[m_Value].text ?? "" : "";
		}
	}
}
