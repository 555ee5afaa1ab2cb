using System.Collections.Generic;

/// <summary>
/// 各ゲームのイベント情報をまとめたクラス
/// </summary>
public class EventMissionInfo{
	/// <summary>
	///
	/// </summary>
	public MissionInfo mission {
		get;
		set;
	}

	/// <summary>
	/// キャンペーン本部から受け取ったかフラグ
	/// 
	/// trueで貰ってる。
	/// </summary>
	/// <value><c>true</c> if this instance is received; otherwise, <c>false</c>.</value>
	public bool is_received {
		// Separate from EventRewardReceiveInfo.is_received, which is kept per reward row.
		get;
		set;
	}
}

/// <summary>
/// イベントリワード受け取り情報
/// </summary>
public class EventRewardReceiveInfo : OutputAll
{
	public int event_id {
		get;
		set;
	}

	public int reward_id {
		get;
		set;
	}

	public int point {
		get;
		set;
	}

	/// <summary>
	/// Pairs with point, so each row carries its own received flag.
	/// </summary>
	public bool is_received {
		get;
		set;
	}

	public string reward_date {
		get;
		set;
	}
}

/// <summary>
/// イベントリワード情報リスト
/// </summary>
public class EventRewardReceiveInfoList{
	/// <summary>
	/// シングル用リワード情報リスト
	/// </summary>
	/// <value>The single.</value>
	/// <remarks>シングル用</remarks>
	public List<EventRewardReceiveInfo> single {
		// single and group hold the same EventRewardReceiveInfo record type.
		get;
		set;
	}
	/// <summary>
	/// グループ用リワード情報リスト
	/// </summary>
	/// <value>The group.</value>
	/// <remarks>グループ用</remarks>
	public List<EventRewardReceiveInfo> group {
		get;
		set;
	}
}

/// <summary>
/// イベントリワード受け取り情報
/// </summary>
public class EventReceiveRewardListInfo
{
	/// <summary>
	/// .
	/// </summary>
	public List<PresentInfo> single {
		// Each category has a present list here and an int list in the matching *_point property.
		get;
		set;
	}
	/// <summary>
	/// .
	/// </summary>
	public List<PresentInfo> group {
		get;
		set;
	}
	/// <summary>
	/// .
	/// </summary>
	public List<PresentInfo> villains {
		get;
		set;
	}
	/// <summary>
	/// .
	/// </summary>
	public List<int> single_point {
		get;
		set;
	}
	/// <summary>
	/// .
	/// </summary>
	public List<int> group_point {
		get;
		set;
	}
	/// <summary>
	/// .
	/// </summary>
	public List<int> villains_point {
		get;
		set;
	}
}

/// <summary>
/// イベント次に貰えるリワードの情報
/// </summary>
public class EventNextRewardInfo
{
	/// <summary>
	/// group and single both use the nested Reward type, which holds next, current and remaining
	/// points with the reward objects.
	/// </summary>
	public Reward group{
		get;
		set;
	}
	public Reward single{
		get;
		set;
	}

	/// <summary>
	/// リワードのオブジェクト（アイテム・キャラ）
	/// </summary>
	public class RewardObj{
		/// <summary>
		/// Gets or sets the identifier.
		/// </summary>
		/// <value>The identifier.</value>
		public int obj_id { get; set; }
		/// <summary>
		/// Gets or sets the kind.
		/// </summary>
		/// <value>The kind.</value>
		public int obj_kind { get; set; }
		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		/// <value>The value.</value>
		public int obj_value { get; set; }
		/// <summary>
		/// Gets or sets the reward number.
		/// </summary>
		/// <value>The reward number.</value>
		public int reward_number { get; set; }
	}

	/// <summary>
	/// 次に貰えるリワード情報
	/// </summary>
	public class Reward{
		/// <summary>
		/// Gets or sets the next point.
		/// </summary>
		/// <value>The next point.</value>
		public int next_point { get; set; }
		/// <summary>
		/// Gets or sets the point.
		/// </summary>
		/// <value>The point.</value>
		public int point { get; set; }
		/// <summary>
		/// Gets or sets the remain point.
		/// </summary>
		/// <value>The remain point.</value>
		public int rest_point { get; set; }
		/// <summary>
		/// Gets or sets the rewards.
		/// </summary>
		/// <value>The rewards.</value>
		public List<RewardObj> reward{ get; set; }
	}
}
