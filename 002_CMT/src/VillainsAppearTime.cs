/*
 * A label showing the minutes until villains appear. Each instance joins a shared static AppList
 * in Awake and leaves it in OnDestroy, so UpdateAll refreshes every live label at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class VillainsAppearTime : MonoBehaviour,IAppListNode {
	[SerializeField]
	private Text m_Text;


	private static AppList m_List = new AppList(2);


	private static void Add(VillainsAppearTime node) {
		m_List.Add(node);
	}

	private static void Remove(VillainsAppearTime node) {
		m_List.Remove(node);
	}

	public static void UpdateAll(float seconds) {
		int minitus = 0;
		// Seconds round up to whole minutes, so 61 seconds shows 2, and zero or a negative value
		// shows 0.
		if (seconds > 0f) {
			minitus = Mathf.CeilToInt(seconds / 60f);
		}

		for (int i = 0, max = m_List.Count; i < max; i++) {
			((VillainsAppearTime)m_List.GetNode(i)).SetTime(minitus);
		}
	}

	void Awake() {
		Add(this);

		if (m_Text == null) {
			// Falls back to a Text on the same object when none is assigned.
			m_Text = gameObject.GetComponent<Text>();
		}
		enabled = false;
	}

	void OnDestroy() {
		Remove(this);
	}

	private void SetTime(int minites) {
		if (m_Text !=null) {
			m_Text.text = string.Format(SystemTextManager.GetText(SystemTextManager.Keywords.villains_appear_time),minites);
		}
	}

	private int m_ListIndex = -1;

	public int GetListIndex() {
		return m_ListIndex;
	}

	public void SetListIndex(int index) {
		m_ListIndex = index;
	}
}
