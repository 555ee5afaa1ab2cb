/*
 * Groups score-reward rows by an event and reward key in a shared static dictionary.
 * SetMasterRecords clears and repopulates it. GetData rebuilds the same key from its arguments and
 * returns that bucket, or null when nothing is loaded or the pair is absent.
 */
using System.Collections.Generic;
using System.Collections;

public class EventScoreRewardMasterData {
	// =========================================
	// Properties.

	private static Dictionary<int, List<EventScoreRewardMasterData>> m_StageMasterDictionary = null;

	public int event_id { get; set; }
	public int obj_id { get; set; }
	public int obj_kind { get; set; }
	public int obj_value { get; set; }
	public int reward_id { get; set; }
	public int reward_number { get; set; }

	private static int ConvertKey(int event_id, int reward_id) {
		// Event 7 and reward 5 give 70005. Past an event id of about 214748 the product overflows
		// int and wraps, because the arithmetic is unchecked by default.
		return event_id * 10000 + reward_id;
	}

	public static void SetMasterRecords(IList data) {
		if (m_StageMasterDictionary != null) m_StageMasterDictionary.Clear();
		else m_StageMasterDictionary = new Dictionary<int, List<EventScoreRewardMasterData>>();

		foreach (EventScoreRewardMasterData elem in data) {
			int _key = ConvertKey(elem.event_id, elem.reward_id);
			if(!m_StageMasterDictionary.ContainsKey(_key)) {
				m_StageMasterDictionary[_key] = new List<EventScoreRewardMasterData>();
			}
			m_StageMasterDictionary[_key].Add(elem);
		}
	}

	public static List<EventScoreRewardMasterData> GetData(int _event_id, int _id) {
		if( m_StageMasterDictionary == null ){
			return null;
		}

		// _id plays the role of reward_id here. The lookup succeeds only if the load used the same
		// event and reward pair.
		int _key = ConvertKey(_event_id, _id);
		if(!m_StageMasterDictionary.ContainsKey(_key)) {
			return null;
		}
		return m_StageMasterDictionary[_key];
	}
}
