/*
 * Buckets score-reward object rows under a combined event and reward key in a static dictionary.
 * Call SetMasterRecords first: it wipes the previous contents and re-adds each row. GetData hands
 * back the stored list for a key, or null when the dictionary is unset or lacks the key.
 */
using System.Collections.Generic;
using System.Collections;

public class EventScoreRewardObjectMasterData {
	// =========================================
	// Properties.

	private static Dictionary<int, List<EventScoreRewardObjectMasterData>> m_StageMasterDictionary = null;

	public int event_id { get; set; }
	public int obj_id { get; set; }
	public int obj_kind { get; set; }
	public int obj_value { get; set; }
	public int reward_id { get; set; }
	public int reward_number { get; set; }

	private static int ConvertKey(int event_id, int reward_id) {
		// Event 2 and reward 40 give 20040. Different pairs collide if reward_id reaches 10000,
		// because the key would then run into the next event's range.
		return event_id * 10000 + reward_id;
	}

	public static void SetMasterRecords(IList data) {
		if (m_StageMasterDictionary != null) m_StageMasterDictionary.Clear();
		else m_StageMasterDictionary = new Dictionary<int, List<EventScoreRewardObjectMasterData>>();

		foreach (EventScoreRewardObjectMasterData elem in data) {
			int _key = ConvertKey(elem.event_id, elem.reward_id);
			if(!m_StageMasterDictionary.ContainsKey(_key)) {
				m_StageMasterDictionary[_key] = new List<EventScoreRewardObjectMasterData>();
			}
			// Duplicate rows for one key are kept side by side rather than replaced.
			m_StageMasterDictionary[_key].Add(elem);
		}
	}

	public static List<EventScoreRewardObjectMasterData> GetData(int _event_id, int _id) {
		if( m_StageMasterDictionary == null ){
			return null;
		}

		int _key = ConvertKey(_event_id, _id);
		if(!m_StageMasterDictionary.ContainsKey(_key)) {
			return null;
		}
		// The list returned is the live stored list, not a copy.
		return m_StageMasterDictionary[_key];
	}
}
