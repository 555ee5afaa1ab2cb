/*
 * Indexes ranking-reward rows in a static dictionary keyed by reward_id alone. SetMasterRecords
 * clears and refills it. GetData returns null before any load and for an unknown id.
 */
using System.Collections.Generic;
using System.Collections;

public class EventRankingRewardMasterData {
	// =========================================
	// Properties.

	private static Dictionary<int, List<EventRankingRewardMasterData>> m_StageMasterDictionary = null;

	public int event_id { get; set; }
	public int obj_id { get; set; }
	public int obj_kind { get; set; }
	public int obj_value { get; set; }
	public int reward_id { get; set; }
	public int reward_number { get; set; }

	public static void SetMasterRecords(IList data) {
		if (m_StageMasterDictionary != null) m_StageMasterDictionary.Clear();
		else m_StageMasterDictionary = new Dictionary<int, List<EventRankingRewardMasterData>>();

		foreach (EventRankingRewardMasterData elem in data) {
			// event_id is not part of the key, so rows from different events with the same
			// reward_id end up in one list.
			int _key = elem.reward_id;
			if(!m_StageMasterDictionary.ContainsKey(_key)) {
				m_StageMasterDictionary[_key] = new List<EventRankingRewardMasterData>();
			}
			m_StageMasterDictionary[_key].Add(elem);
		}
	}

	public static List<EventRankingRewardMasterData> GetData(int _id) {
		if( m_StageMasterDictionary == null ){
			return null;
		}

		if(!m_StageMasterDictionary.ContainsKey(_id)) {
			return null;
		}
		// The stored list itself is returned, so a caller that changes it alters the table until
		// the next SetMasterRecords.
		return m_StageMasterDictionary[_id];
	}
}
