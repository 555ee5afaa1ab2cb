/*
 * Describes a ranking reward period: start and end strings, the rewards and a target ID.
 */
using System.Collections.Generic;

public class RankingCompensationInfo
{
	/** 開始日時 */
	public string start_data { get; set; }
	/** 終了日時  */
	public string limit_data { get; set; }
	/** 報酬一覧 */
	public List<RankingItemInfo> reward { get; set; }
	/** イベントマスターID */
	public int target_id { get; set; }
}
