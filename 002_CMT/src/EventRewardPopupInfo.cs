/*
 * Carries an event id, a rank and reward objects to a popup; eventId is a backing-field property
 * with no extra logic.
 */
using System.Collections.Generic;

// イベント報酬の情報をポップアップに送るクラス.
public class EventRewardPopupInfo {
	public List<Obj> reward { get; set; }
	public int rank { get; set; }

	private int _eventId;
	public int eventId {
		get {
			return _eventId;
		}
		set {
			_eventId = value;
		}
	}

	public class Obj {
		public int obj_kind { get; set; }
		public int obj_id { get; set; }
		public int obj_value { get; set; }
	}
}
