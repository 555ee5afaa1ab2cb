/*
 * Collects point-reward object rows into one static dictionary keyed by event id and reward id, so
 * a caller can fetch every row for that pair. SetMasterRecords must run before GetData. Each call
 * empties the shared dictionary and rebuilds it. GetData returns null before the first load and
 * for a pair with no rows.
 */
using System.Collections.Generic;
using System.Collections;

public class EventPointRewardObjectMasterData {
	// =========================================
	// Properties.

	private static Dictionary<int, List<EventPointRewardObjectMasterData>> m_StageMasterDictionary = null;

	public int event_id { get; set; }
	public int obj_id { get; set; }
	public int obj_kind { get; set; }
	public int obj_value { get; set; }
	public int reward_id { get; set; }
	public int reward_number { get; set; }

	private static int ConvertKey(int event_id, int reward_id) {
		// Packs both ids into one int, for example event 3 and reward 12 give 30012. The key stays
		// unique only while reward_id stays within 0 to 9999.
		return event_id * 10000 + reward_id;
	}

	public static void SetMasterRecords(IList data) {
		if (m_StageMasterDictionary != null) m_StageMasterDictionary.Clear();
		else m_StageMasterDictionary = new Dictionary<int, List<EventPointRewardObjectMasterData>>();

		// The foreach casts every element to this type, so any other element throws
		// InvalidCastException. Rows that share a key are appended in input order.
		foreach (EventPointRewardObjectMasterData elem in data) {
			int _key = ConvertKey(elem.event_id, elem.reward_id);
			if(!m_StageMasterDictionary.ContainsKey(_key)) {
				m_StageMasterDictionary[_key] = new List<EventPointRewardObjectMasterData>();
			}
			m_StageMasterDictionary[_key].Add(elem);
		}
	}

	public static List<EventPointRewardObjectMasterData> GetData(int _event_id, int _id) {
		if( m_StageMasterDictionary == null ){
			return null;
		}

		int _key = ConvertKey(_event_id, _id);
		if(!m_StageMasterDictionary.ContainsKey(_key)) {
			return null;
		}
		return m_StageMasterDictionary[_key];
	}
}
