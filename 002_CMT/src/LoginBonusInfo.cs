using System.Collections.Generic;

/// <summary>
/// ログインボーナス情報受取り
/// </summary>
public class LoginBonusInfo {
	/// <summary>
	/// ボーナスリスト
	/// </summary>
	/// <value>The bonus identifier.</value>
	public int bonus_id {
		get;
		set;
	}

	/// <summary>
	/// ボーナスリスト
	/// </summary>
	/// <value>The identifier of the bonus gift.</value>
	public int bonus_gift_id {
		get;
		set;
	}

	/// <summary>
	/// ボーナスリスト
	/// </summary>
	/// <value>The type of the bonus.</value>
	public int bonus_type {
		get;
		set;
	}

	/// <summary>
	/// ログインボーナスリストの開始日時
	/// </summary>
	/// <value>From date.</value>
	public string from_date {
		// Dates are raw strings; nothing here parses them.
		get;
		set;
	}

	/// <summary>
	/// ログインボーナスリストの終了日時
	/// </summary>
	/// <value>To date.</value>
	public string to_date {
		get;
		set;
	}

	/// <summary>
	/// ボーナスリストの各日ごとのログインボーナス情報
	/// </summary>
	/// <value>The bonus list.</value>
	public List<Gift> bonus_list {
		// Holds one Gift per day, per the summary.
		get;
		set;
	}

	//========================================

	public class Gift {
		/// <summary>
		/// Gets or sets the kind.
		/// </summary>
		/// <value>The kind.</value>
		public int obj_kind {
			// Each gift is a kind, id and value triple.
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the identifier.
		/// </summary>
		/// <value>The identifier.</value>
		public int obj_id {
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		/// <value>The value.</value>
		public int obj_value {
			get;
			set;
		}
	}
}
