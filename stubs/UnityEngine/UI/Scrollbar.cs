// Stand-in for the Unity engine's UnityEngine.UI.Scrollbar: a position (value) and a handle size, both 0..1.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Scrollbar : Selectable
	{
		[Serializable] public class ScrollEvent : UnityEvent<float> { }

		[SerializeField] private float m_Value;
		[SerializeField] private float m_Size = 0.2f;
		[SerializeField] private ScrollEvent m_OnValueChanged = new ScrollEvent();

		public ScrollEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }
		/// <summary>
		/// Unity's getter also rounds to numberOfSteps when above one, but this stub has no steps.
		/// </summary>
		public float value { get { return m_Value; } set { Set(value, true); } }

		internal void Set(float input, bool sendCallback)
		{
			float v = Mathf.Clamp01(input);
			if (m_Value == v) return;
			m_Value = v;
			if (sendCallback) m_OnValueChanged.Invoke(v);
		}
	}
}
