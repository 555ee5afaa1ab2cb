// Stand-in for the Unity engine's UnityEngine.UI.InputField: the text typed into it (no keyboard here: code and the
// host set text), with its change event.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] private string m_Text = "";
		[SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

		public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public string text
		{
			get { return m_Text; }
			set
			{
				string v = value ?? "";
				if (v == m_Text) return;
				m_Text = v;
				m_OnValueChanged.Invoke(m_Text);
			}
		}
	}
}
