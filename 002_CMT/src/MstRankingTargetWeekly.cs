using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Records are kept in server order; lookups index by list position, not by id.
/// </summary>
public class MstRankingTargetWeekly
{
	private static List<MstRankingTargetWeekly> m_MstRankingTargetWeekly = null;
	public MstRankingTargetWeekly(){}

	/// <summary>
	/// ID
	/// </summary>
	public int id{ get; set; }

	/// <summary>
	/// 種別
	/// </summary>
	public int type{ get; set; }

	/// <summary>
	/// 値
	/// </summary>
	public int value{ get; set; }
	
	/// <summary>
	/// 挑戦説明文
	/// </summary>
	public string detail{ get; set; }
	
	/// <summary>
	/// ランクファイル名
	/// </summary>
	public string file_name{ get; set; }

	/// <summary>
	/// サーバからのデータセット
	/// </summary>
	public static void SetMasterRecords( IList data )
	{
		m_MstRankingTargetWeekly = data.Cast<MstRankingTargetWeekly>().ToList();
	}

	/// <summary>
	/// ランキングの挑戦画像名取得
	/// </summary>
	/// <returns>挑戦画像名</returns>
	/// <param name="rankingTypeID">Ranking type I.</param>
	public static string GetRankingTargetIconFileName(int rankingTypeID)
	{
		if (m_MstRankingTargetWeekly == null)
		{
			return string.Empty;
		}
		
		// Position-based: rankingTypeID is a zero-based index into the list, and out-of-range
		// values give an empty string.
		if (m_MstRankingTargetWeekly.Count <= rankingTypeID || rankingTypeID < 0)
		{
			return string.Empty;
		}
		
		return m_MstRankingTargetWeekly[rankingTypeID].file_name;
	}
}
